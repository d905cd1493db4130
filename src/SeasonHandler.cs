/*
 * Applies the arena's current season to this object and its children. SetSeason runs on Start, on
 * OnSpawn and on each MessageSetSeason received through Messenger while enabled. It runs the
 * game-object actions, then the material actions, then SetSeason on each ISeasonable client. Each
 * action first resets its targets to a default, then applies any entry matching the season, so a
 * season with no entry keeps the defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SeasonHandler : MonoBehaviour, ISpawnable
{
	[System.Serializable]
	public class SeasonValue
	{
		public Arena.Season season;
	}

	[System.Serializable]
	public class SeasonValueMaterial : SeasonValue
	{
		public Material material;
	}

	[System.Serializable]
	public class SeasonValueBoolean : SeasonValue
	{
		public bool enabled;
	}

	[System.Serializable]
	public class SeasonActionMaterial
	{
		public List<Renderer> renderers;
		public int materialIndex;
		public Material defaultMaterial;
		public SeasonValueMaterial[] seasonValues;

		/// <summary>
		/// Drops null or destroyed renderers first. It then writes defaultMaterial into slot
		/// materialIndex of each renderer, followed by the material of each entry whose season
		/// matches.
		/// </summary>
		public void Execute(Arena.Season season)
		{
			Material[] matArray = null;

			renderers.RemoveAll(delegate(Renderer r)
				{
					return r == null;
				}
			);

			foreach (var renderer in renderers)
			{
				// Setting an element of renderer.materials alone does not change the renderer, so
				// the array is edited and then assigned back.
				matArray = renderer.materials;
				matArray[materialIndex] = defaultMaterial;
				renderer.materials = matArray;
			}

			if (seasonValues != null)
			{
				// Every matching entry is applied in order, so when a season appears more than
				// once, the last entry wins.
				foreach (var action in seasonValues)
				{
					if (action.season == season)
					{
						foreach (var renderer in renderers)
						{
							matArray = renderer.materials;
							matArray[materialIndex] = action.material;
							renderer.materials = matArray;
						}
					}
				}
			}
		}
	}

	[System.Serializable]
	public class SeasonActionRenderer
	{
		public List<Renderer> renderers;
		public bool defaultEnabled;
		public SeasonValueBoolean[] seasonValues;

		public void Execute(Arena.Season season)
		{
			renderers.RemoveAll(delegate(Renderer r)
				{
					return r == null;
				});

			foreach (var renderer in renderers)
			{
				renderer.enabled = defaultEnabled;
			}

			if (seasonValues != null)
			{
				foreach (var action in seasonValues)
				{
					if (action.season == season)
					{
						foreach (var renderer in renderers)
						{
							renderer.enabled = action.enabled;
						}
					}
				}
			}
		}
	}

	[System.Serializable]
	public class SeasonActionGameObject
	{
		public List<GameObject> gameObjects;
		public bool defaultEnabled;
		public SeasonValueBoolean[] seasonValues;

		public void Execute(Arena.Season season)
		{
			gameObjects.RemoveAll(delegate(GameObject go)
				{
					return go == null;
				});

			foreach (var gameObject in gameObjects)
			{
				// Defaults are set first so that an object turned off for one season comes back on
				// when a season without an entry is applied.
				gameObject.SetActive(defaultEnabled);
			}

			if (seasonValues != null)
			{
				foreach (var action in seasonValues)
				{
					if (action.season == season)
					{
						foreach (var gameObject in gameObjects)
						{
							gameObject.SetActive(action.enabled);
						}
					}
				}
			}
		}
	}


	public List<SeasonActionMaterial>    materialActions;
	[HideInInspector]
	public List<SeasonActionRenderer>    rendererActions;
	public List<SeasonActionGameObject>  gameObjectActions;
	public List<ISeasonable> seasonClients;

	public bool debugMaterials;
	
	void HandleSetSeason(MessageSetSeason message)
	{
		SetSeason(message.arenaSeason);
	}

	
	void SetSeason(Arena.Season season)
	{
		// Logs the shared material, shader and main texture of each MeshRenderer among the
		// children.
		if (debugMaterials)
		{
			var materials = new List<MeshRenderer>();
			GetComponentsInChildren(materials);
			foreach (var mat in materials)
			{
				Debug.LogFormat("Material: {0} Shader: {1} Texture: {2}", mat.sharedMaterial.name, mat.sharedMaterial.shader.name, mat.sharedMaterial.mainTexture);
			} 
		}
		
		foreach (var action in gameObjectActions)
		{
			action.Execute(season);
		}

		foreach (var action in materialActions)
		{
			action.Execute(season);
		}

		foreach (var action in seasonClients)
		{
			action.SetSeason(season);
		}

	}

	void OnEnable()
	{
		Messenger.AddListener<MessageSetSeason>(HandleSetSeason);

		// A list filled in the inspector is kept. Otherwise the children are searched, including
		// inactive ones.
		if (seasonClients == null || seasonClients.Count == 0)
		{
			seasonClients = new List<ISeasonable>();
			GetComponentsInChildren(true, seasonClients);
		}

	}

	/// <summary>
	/// Start runs only once, so the season is applied again each time the object is spawned.
	/// </summary>
	public void OnSpawn()
	{
		SetSeason(Arena.CurrentSeason);
	}

	public void OnRecycle()
	{
		// do nothing at the moment
	}

	void OnDisable()
	{
		Messenger.RemoveListener<MessageSetSeason>(HandleSetSeason);

		// Set to null so the next OnEnable searches the children again.
		seasonClients = null;
	}


	void Start ()
	{
		SetSeason(Arena.CurrentSeason);
	}


	/// <summary>
	/// Keeps gameObjectActions non-null in the editor, because SetSeason loops over it without a
	/// null check.
	/// </summary>
	void OnValidate()
	{
		if (gameObjectActions == null)
		{
			gameObjectActions = new List<SeasonActionGameObject>();
		}
	}

}
