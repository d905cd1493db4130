/*
 * Destroys this component during Awake when destroySelf is on; otherwise it stays attached with
 * its settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class RemoveComponents : MonoBehaviour {
    public List<Behaviour> behaviours;
    public bool destroySelf = true;
    public  bool removalActive = true;


    void Awake () {
        if(destroySelf) {
            Destroy(this);
        }
            
	}
}
