/*
 * Bundles a time value, a SelneVio.JuiceCallback and an absolute flag taken from the constructor's
 * seconds argument.
 */
using UnityEngine;

public class SelneVioEvent{
	public float time;
	public SelneVio.JuiceCallback callback;
	public bool absolute;
	public SelneVioEvent(float time, SelneVio.JuiceCallback callback, bool seconds){
		this.time = time;
		this.callback = callback;
		this.absolute = seconds;
	}
}
