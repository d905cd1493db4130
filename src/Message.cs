/*
 * SendMessage clears the used flag, then passes the message to Messenger.Send; Use sets the flag
 * again.
 */
using UnityEngine;

public class Message {
  public bool used {
    get;
    private set;
  }

  public Message() {
    
  }

  public void SendMessage() {
    used = false;
    Messenger.Send(this);
  }
  

  public void Use() {
    used = true;
  }
}

public class MessageSignal : Message {
  public int signal;
  public MessageSignal(int signal) {
    this.signal = signal;
    
  }
}
