/// <summary>
/// Enumeration of all event types that are supported by Unity for physics interactions and how they can be responded to.
/// </summary>
public enum bbPhysicsEvent
{
    /// <summary>
    /// Called when this Collider/Rigidbody has begun touching another rigidbody/collider.
    /// </summary>
    OnCollisionEnter,

    /// <summary>
    /// Called when this Collider/Rigidbody has stopped touching another rigidbody/collider.
    /// </summary>
    OnCollisionExit,

    /// <summary>
    /// Called once per frame for every Collider/Rigidbody that is touching rigidbody/collider.
    /// </summary>
    OnCollisionStay,

    /// <summary>
    /// OnControllerColliderHit is called when the controller hits a collider while performing a Move.
    /// </summary>
    OnControllerColliderHit,

    /// <summary>
    /// Called when a Joint attached to the same game object broke.
    /// </summary>
    OnJointBreak,

    /// <summary>
    /// Called when the Collider other enters the trigger.
    /// </summary>
    OnTriggerEnter,

    /// <summary>
    /// Called when the Collider other has stopped touching the trigger.
    /// </summary>
    OnTriggerExit,

    /// <summary>
    /// Once per frame for every Collider other that is touching the trigger.
    /// </summary>
    OnTriggerStay,

    /// <summary>
    /// Ignore all physics events.
    /// </summary>
    None
}
