/*
 * When this component is enabled, it shows or hides groups of objects according to the running
 * platform. Each Pair decides on its own whether its objects are active.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformExclusive : MonoBehaviour {

	public List<Pair> pairs;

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
		/// The listed objects are switched on when the running platform is in visiblePlatforms or
		/// one of its flags is set, and deactivated otherwise.
		/// </summary>
		public void Validate(){

			RuntimePlatform platform = Application.platform;
			// Starts from the explicit platform list. The flags below can only turn visibility on,
			// never off, so an object stays visible if any rule matches.
			bool active = visiblePlatforms.Contains(platform);

			if(showOnStandalone && (platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.LinuxPlayer)){
				active = true;
			}
			if(showOnIOS && platform == RuntimePlatform.IPhonePlayer){
				active = true;
			}
			if(showOnAndroid && platform == RuntimePlatform.Android){
				active = true;
			}
			if(showOnMobile && Application.isMobilePlatform){
				active = true;
			}
			if(showInEditor && Application.isEditor){
				active = true;
			}

			// Every listed object gets the same result, so matching objects are shown and the rest
			// are deactivated.
			gameObject.ForEach((go) => {
				go.SetActive(active);
			});
		}
	}
}
