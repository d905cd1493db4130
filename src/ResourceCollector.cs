/*
 * Stores a serializable list of Resource records. Each record holds an object's name and its type
 * name without the "UnityEngine." prefix. A GameObject's record also gets one child record per
 * component. The static collector property loads the "resourceCollector" asset through
 * Resources.Load on first use and caches it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceCollector : ScriptableObject {

	[System.Serializable]
	public class Resource {
		public string name;
		public string type;
		public List<Resource> subResources;
		
		public Resource (Object newObject)
		{
			name = newObject.name;
			// For example, "UnityEngine.Transform" is stored as "Transform".
			type = newObject.GetType().ToString ().Replace ("UnityEngine.", string.Empty);
			
			GameObject gameObject = newObject as GameObject;
			
			// Only GameObjects get child records. Components are not GameObjects, so the nesting
			// stops at one level, and subResources stays null for anything else.
			if (gameObject != null) {
				Component[] comps = gameObject.GetComponents<Component> ();
				
				if (comps.Length > 0) {
					subResources = new List<Resource>(comps.Length);
					
					for (int i = 0; i < comps.Length; i++)
						subResources.Add (new Resource (comps[i]));
				}
			}
		}
	}
	
	public List<Resource> resources;

	//Statics
	static ResourceCollector _collector;
	public static ResourceCollector collector { get {
			// The asset is loaded again whenever the cached reference is null, which includes the
			// case where loading returned nothing.
			if (_collector == null) _collector = Resources.Load ("resourceCollector", typeof(ResourceCollector)) as ResourceCollector;
			return _collector;
		} }

}
