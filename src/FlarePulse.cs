/*
 * Animates a flare, or one of its blobs, over time. Each frame, phase grows by speed × deltaTime
 * and is read through curves that lerp size, colour and blob position between min and max.
 * Validate rebuilds a delegate chain of the enabled updaters on enable and on inspector edits, so
 * toggles take effect only then.
 */
using System;
using UnityEngine;

public class FlarePulse : MonoBehaviour 
{
	public delegate void UpdateAspect();

	public bbFlare flare;
	public float speed = 0;
	
	[InspectorNote("Size","")]
	public bool useSize = true;
	public float minSize = 0;
	public float maxSize = 1;
	public AnimationCurve curveSize;
	
	[InspectorNote("Position","")]
	public bool usePosition = true;
	public float minPosition = 0;
	public float maxPosition = 1;
	public AnimationCurve curvePosition;
	
	[InspectorNote("Color","")]
	public bool useColor = true;
	public Color minColor = Color.clear;
	public Color maxColor = Color.white;
	public AnimationCurve curveColor;
	
	public int flareBlob = -1;
		
	private UpdateAspect update;
	
	private float phase;

	private void OnEnable()
	{
		Validate();	
	}
	
	private void Validate()
	{
		update = null;
		
		// An out-of-range flareBlob, including the default −1, targets the whole flare;
		// usePosition is then ignored.
		if(flareBlob < 0 || flareBlob >= flare.blobs.Count)
		{
			if(useSize)
				update += UpdateFlareSize;
			
			if(useColor)
				update += UpdateFlareColor;
			
			return;
		}

		if(useSize)
			update += UpdateBlobSize;

		if(useColor)
			update += UpdateBlobColor;

		if(usePosition)
			update += UpdateBlobPosition;
	}
	
	private void Update()
	{
		// phase is never wrapped, so each curve's wrap mode decides what happens past its last
		// key.
		phase += Time.deltaTime * speed;

		if(update != null)
			update();
	}
	
	private void UpdateFlareSize()
	{
		flare.size = RetroMath.Lerp(minSize, maxSize, curveSize.Evaluate(phase));
	}

	private void UpdateFlareColor()
	{
		flare.FlareColor = RetroMath.Lerp(minColor, maxColor, curveColor.Evaluate(phase));
	}
	
	private void UpdateBlobSize()
	{
		flare.blobs[flareBlob].screenSize = RetroMath.Lerp(minSize, maxSize, curveSize.Evaluate(phase));
	}
	
	private void UpdateBlobColor()
	{
		flare.blobs[flareBlob].color = RetroMath.Lerp(minColor, maxColor, curveColor.Evaluate(phase));
	}
	
	private void UpdateBlobPosition()
	{
		flare.blobs[flareBlob].screenPosition = RetroMath.Lerp(minPosition, maxPosition, curvePosition.Evaluate(phase));
	}
	
	private void OnValidate()
	{
		Validate();
	}
}
