/// <summary>
/// The interface to make an object, GameObject or component, to be able to be managed by an ObjectFactory.
/// </summary>
public interface ISpawnable
{
    /// <summary>
    /// This method is invoked by an ObjectFactory when it spawns an object that implements the ISpawnable interface.
    /// </summary>
    void OnSpawn();

	/// <summary>
	/// This method is invoked by an ObjectFactory when it recycles an object that implements the ISpawnable interface. This method is also invoked when an ObjectFactory destroys an object that is spawned.
	/// </summary>
	void OnRecycle();
}
