using UnityEngine;
using System.Collections.Generic;

public class PlatformExclusive : MonoBehaviour {

	public List<Pair> pairs;

	/// <summary>
	/// Each time this component is enabled, every pair reapplies its visibility.
	/// </summary>
	void OnEnable(){
		pairs.ForEach((p) => {
			p.Validate();
		});
	}

	[System.Serializable]
	public class Pair{

		public List<GameObject> gameObject;
		public List<RuntimePlatform> visiblePlatforms;

		public bool showOnStandalone = false;
		public bool showOnIOS = false;
		public bool showOnAndroid = false;
		public bool showOnMobile = false;
		public bool showInEditor = false;

		/// <summary>
		/// Only showOnStandalone switches the listed objects on. Every other object in the list is
		/// deactivated.
		/// </summary>
		public void Validate(){

			bool active = false;

			if(showOnStandalone){
				active = true;
			}

			gameObject.ForEach((go) => {
				go.SetActive(active);
			});
		}
	}
}
