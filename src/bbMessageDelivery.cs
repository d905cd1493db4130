/// <summary>
/// The different possible options for message delivering.
/// </summary>
public enum bbMessageDelivery
{
    /// <summary>
    /// Use a BroadCastMessage to send the message to all Behaviours attached to the target bbObject's host gameObject.
    /// </summary>
    BroadcastMessage,

    /// <summary>
    /// Use a SendMessage to send the message to all Behaviours attached to the target bbObject's previous host gameObject.
    /// </summary>
    SendMessage,

    /// <summary>
    /// Use a SendMessageUpwards to send the message to all Behaviours attached to the target bbObject's host and all host's parent gameObjects.
    /// </summary>
    SendMessageUpwards,

    /// <summary>
    /// Use NO Message to send the message.
    /// </summary>
    None
}
