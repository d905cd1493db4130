/*
 * Plays the end-of-game sequence. Awake sets summer, hides the credits, enables the stinger
 * cameras, shrinks the granny object and starts StartEndSequence. That coroutine blocks the first
 * stinger camera, plays a door sound and fades in over its length. It then ramps fadeOpacity from
 * 1 to 0, waits, and runs SayGranny, which pops the granny in and out and plays this object's
 * Animation. Bark fades out, then switches to the credit cameras and starts the credits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEnd : MonoBehaviour 
{
	public	GameObject			granny;
	public	List<Camera>		creditCamera;
	public	List<Camera>		stingerCamera;
	public	Credits				credits;
	private float fadeOpacity;
	
	private void Awake()
	{
		MessageSetSeason.Send(Arena.Season.Summer);

		credits.enabled = false;
		credits.gameObject.SetActive(false);

		stingerCamera.ForEach((Camera c) => c.enabled = true);
		creditCamera .ForEach((Camera c) => c.enabled = false);
		
		granny.transform.localScale = Vector3.zero;
		fadeOpacity = 1;
		enabled = false;
		credits.transitionLevel = "mainLevel";
		
		StartCoroutine(StartEndSequence());
	}
	
	private void OnDestroy()
	{
		credits.onCreditsEnd -= OnCreditsEnd;
	}
	
	private void OnCreditsEnd()
	{
		StartCoroutine(StartEndSequence());
	}
	
	private IEnumerator StartEndSequence()
	{
		CameraFade.BlockCamera(stingerCamera[0], Color.black);
		granny.transform.localScale = Vector3.zero;
		enabled = true;
		
		yield return new WaitForSeconds(0.75f);

		// The fade-in lasts as long as the door sound at its lowered pitch.
		float doorOpenTime = SoundFactory.Prefetch("sfxDebriefDoor").SetPitch(0.72f).Play().LengthFromPitch;
		
		yield return CameraFade.FadeCameraIn(stingerCamera[0], Color.black, 0.1f, doorOpenTime);

		while(true)
		{
			// Dividing deltaTime by 1 makes the fade last about one second. The check after the
			// yield lets one frame pass at zero before leaving.
			fadeOpacity = Mathf.Clamp01(fadeOpacity - (Time.deltaTime / 1));
			
			yield return null;
			
			if(fadeOpacity <= 0)
				break;
		}
		
		fadeOpacity = 0;
		
		yield return new WaitForSeconds(2f);
		
		StartCoroutine(SayGranny());
	}
	
	public IEnumerator Bark()
	{
		SoundFactory.Prefetch("sfxWolfGrowl").SetVolume(0.8f).SetPitch(0.75f).Play();
		
		yield return CameraFade.FadeCameraOut(stingerCamera[0], Color.black, 1, 0.65f);
		
		yield return new WaitForSeconds(3);
		
		stingerCamera.ForEach((Camera c) => c.enabled = false);
		creditCamera .ForEach((Camera c) => c.enabled = true);
		
		credits.gameObject.SetActive(true);
		credits.playMusic = true;
		credits.enabled = true;
	}
	
	public IEnumerator SayGranny()
	{
		SoundFactory.Prefetch("sfxSignDown").Play();
		yield return SelneVio.ScaleTo(granny.gameObject, Vector3.one, 0.15f, SelneVio.Options.TweenElasticOut());
		
		yield return new WaitForSeconds(2);
		
		yield return SelneVio.ScaleTo(granny.gameObject, Vector3.zero, 0.15f, SelneVio.Options.TweenCircOut());
		
		yield return new WaitForSeconds(1);
		
		GetComponent<Animation>().Play();
	}
}
