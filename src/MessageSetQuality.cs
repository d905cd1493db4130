/// <summary>
/// Carries a quality level; constructing one sends it straight away, as Send does.
/// </summary>
public class MessageSetQuality : Message
{
  public int qualityLevel;
  
  public MessageSetQuality(int level)
  {
    qualityLevel = level;
    
    SendMessage();
  }
  
  public static MessageSetQuality Send(int level)
  {
    return new MessageSetQuality(level);
  }
}
