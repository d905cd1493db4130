/*
 * Draws a full-screen colour quad after the camera renders, and its alpha drives fades and blocks.
 * The static helpers find or add the component on a camera, set it to Managed so Start launches
 * nothing of its own, then block it or start a tween that lerps the colour. Otherwise awakeAction
 * sets the startup behaviour: Awake sets the initial colour and Start launches any fade.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class CameraFade : MonoBehaviour
{
	public CameraFadeAction awakeAction;
	[InspectorNote("Action Settings", "These settings will be used when action is set to fade or block")]
	public Color initColour = Color.black;
	public float initDuration = 1f;
	public float initDelay;

	Color fadeColour 
	{ 
		get
		{
			return _fadeColour;
		} 

		set
		{
			_fadeColour = value;
		}
	}

	[SerializeField]
	Color _fadeColour;

	/// <summary>
	/// One material shared by all instances, built on first draw and hidden from the scene without
	/// being saved.
	/// </summary>
	static Material fadeMaterial;

	static void CreateFadeMaterial()
	{
		if(fadeMaterial == null)
		{
			fadeMaterial = new Material(Shader.Find("Hidden/SolidShader"));
			fadeMaterial.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	public static CameraFade GetFade(Component component)
	{
		CameraFade fade = component.gameObject.GetComponent<CameraFade>();

		if(fade == null)
		{
			fade = component.gameObject.AddComponent<CameraFade>();
		}		

		return fade;
	}

	public static void BlockCamera(Camera camera, Color colour)
	{		
		CameraFade fade = GetFade(camera);
		fade.awakeAction = CameraFadeAction.Managed;
		fade.Block(colour);
	}

	public static Coroutine FadeCameraOut(Camera camera, Color endColour, float delay = 0f, float duration = 1f, System.Action callback = null, SelneVio.JuiceFunction fadeJuice = null)
	{
		CameraFade fade = GetFade(camera);
		fade.awakeAction = CameraFadeAction.Managed;
		return fade.FadeOut(endColour, delay, duration, callback, fadeJuice);
	}

	public static Coroutine FadeCameraIn(Camera camera, Color startColour, float delay = 0f, float duration = 1f, System.Action callback = null, SelneVio.JuiceFunction fadeJuice = null)
	{
		CameraFade fade = GetFade(camera);
		fade.awakeAction = CameraFadeAction.Managed;
		return fade.FadeIn(startColour, delay, duration, callback, fadeJuice);
	}
	
	void Awake()
	{
		// FadeInOnAwake also blocks here so the screen starts fully coloured before Start fades
		// it; FadeOutOnAwake and None reach the default branch and clear alpha.
		switch(awakeAction)
		{
			case CameraFadeAction.BlockOnAwake:
				Block(initColour);
				break;
			case CameraFadeAction.FadeInOnAwake:
				Block(initColour);
				break;
			case CameraFadeAction.Managed:
				break;
			default:
				_fadeColour.a = 0;
				break;
		}
	}

	void Start()
	{
		switch(awakeAction)
		{
			case CameraFadeAction.FadeInOnAwake:
				FadeIn(initColour, initDelay, initDuration, null);
				break;
			case CameraFadeAction.FadeOutOnAwake:
				FadeOut(initColour, initDelay, initDuration, null);
				break;
			case CameraFadeAction.BlockOnAwake:
			case CameraFadeAction.Managed:
				break;
			case CameraFadeAction.None:
				break;
			default:
				_fadeColour.a = 0;
				break;
		}
	}
	
	void OnPostRender()
	{
		// Nothing is drawn while alpha is zero, so a finished fade-in adds no draw.
		if(fadeColour.a > 0)
		{		
			CreateFadeMaterial();
			fadeMaterial.SetPass(0);
			
			GL.PushMatrix();
			// LoadOrtho maps 0..1 onto the viewport, so the unit quad covers the whole screen.
			GL.LoadOrtho();
			GL.Begin(GL.QUADS);			
			GL.Color(fadeColour);	
			GL.Vertex3(0, 0, 0);
			GL.Vertex3(1, 0, 0);
			GL.Vertex3(1, 1, 0);
			GL.Vertex3(0, 1, 0);
			GL.End();
			
			GL.PopMatrix();		
		}
	}

	public void Block(Color colour)
	{
		fadeColour = colour;
	}

	/// <summary>
	/// Alpha runs from 0 up to endColour's own alpha; opaque black (0,0,0,1) tweens alpha 0 to 1.
	/// </summary>
	public Coroutine FadeOut(Color endColour, float delay, float duration, System.Action callback, SelneVio.JuiceFunction fadeJuice = null)
	{		
		Color startColour = endColour;
		startColour.a = 0;
			
		return Fade(startColour, endColour, delay, duration, callback, fadeJuice);		
	}
	
	/// <summary>
	/// Mirror of FadeOut: alpha runs from startColour's alpha down to 0.
	/// </summary>
	public Coroutine FadeIn(Color startColour, float delay, float duration, System.Action callback, SelneVio.JuiceFunction fadeJuice = null)
	{		
		Color endColour = startColour;
		endColour.a = 0;
			
		return Fade(startColour, endColour, delay, duration, callback, fadeJuice);		
	}
	
	Coroutine Fade(Color startColour, Color endColour, float delay, float duration, System.Action callback, SelneVio.JuiceFunction fadeJuice = null)
	{
		// The lambda captures both colours; the chain adds the delay, the "fade" tag, unscaled
		// time and fadeJuice, and the end callback is null-checked so callers may pass none.
		return SelneVio.Juice(gameObject, (t) => { fadeColour = Color.Lerp(startColour, endColour, t); }, duration, SelneVio.Options.CallbackEnd((go) => { if(callback != null) callback(); }).Delay(delay).Single("fade").UnscaledTime().ExtraJuice(fadeJuice));
	}
}
