/*
 * Gives each component type T one shared, lazily found instance. Instance runs Initialize, which
 * in play mode takes an existing T from the scene or instantiates a Resources prefab named after
 * the type. Awake makes the object survive scene loads; ValidateInstance runs then and after every
 * scene load, claiming the static slot or rejecting a duplicate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalObject<T> : MonoBehaviour where T : MonoBehaviour
{
	/// <summary>
	/// Static fields are separate per closed generic type, so every T has its own slot.
	/// </summary>
	static T _instance;

	public static T Instance
	{
		get
		{
			Initialize();

			return _instance;
		}
	}

	public static void Initialize()
	{
		// Outside play mode no lookup happens, so Instance can return null in the editor.
		if (_instance == null && Application.isPlaying)
		{
			_instance = FindObjectOfType<T>();

			if (_instance == null && !string.IsNullOrEmpty(ResourceName))
			{
				var objResource = (GameObject)Resources.Load(ResourceName);

				if (objResource != null)
				{					
					var go = Instantiate(objResource);
					// If the prefab has no T, _instance stays null, and the next access searches
					// and instantiates again.
					_instance = go.GetComponent<T>();
				}
				else
				{
					Debug.LogWarning(string.Format("Resource '{0}' cannot be found in a resource folder", ResourceName, typeof(T).Name));
				}
			}					
		}
	}

	public static string ResourceName
	{
		get
		{
			return typeof(T).Name;
		}
	}

	public static bool AutoCreate 
	{
		get
		{
			return true;
		}
	}

	public static bool AutoDestroy
	{
		get
		{
			return true;
		}
	}
			
	void ValidateInstance()
	{
		if (_instance == null)
		{
			_instance = this as T;
		}
		else if (_instance != this)
		{
			Debug.LogError(string.Format("Multiple instances of class {0} exists in the scene. Make sure there is only one.", typeof(T).Name));

			if (AutoDestroy)
				GameObject.Destroy(this);
		}
	}

	protected virtual void Awake()
	{
		GameObject.DontDestroyOnLoad(this.gameObject);
		ValidateInstance();
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	void  SceneManager_sceneLoaded (Scene scene, LoadSceneMode loadMode)
	{
		LevelLoaded (scene);
	}

	protected virtual void LevelLoaded(Scene scene)
	{
		ValidateInstance();
	}
}
