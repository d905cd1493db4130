using UnityEngine;

/// <summary>
/// Lazily resolves one shared component of type T, first by searching the scene, then by creating a
/// named GameObject that survives scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T:MonoBehaviour {
  private static T _instance;
  private static bool _appClosing = false;

  public static bool HasInstance {
    get {
      return _instance != null;
    }
  }

  //Property will automatically create the requested Monobehaviour if it doesn't exist already
  public static T Instance {
    get {
      if (_instance == null) {
	//Search for existing instance
	_instance = (T)FindObjectOfType(typeof(T));
			
	if (_instance == null) {
	  //In case you try to access the instance in the Destroy function or something
	  if (_appClosing) {
	    // Returns null instead of creating a new object once any instance has been destroyed.
	    return null;
	  }

	  // Need to create a new GameObject to attach the singleton to
	  GameObject singletonObject = new GameObject();            
	  _instance = (T)singletonObject.AddComponent(typeof(T));
	  singletonObject.name = typeof(T).ToString();
                 
	  DontDestroyOnLoad(_instance);
	}
      }
      return _instance;
    }
  }

  private void OnDestroy () {
    // Any destroyed instance sets this flag, and nothing resets it, so later lookups that find
    // nothing return null.
    _appClosing = true;
  }
}
