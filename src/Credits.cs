/*
 * Plays a credits sequence. Start sorts the entries, waits on CameraFade.FadeCameraIn while its
 * progress drives music volume, and builds the roll by cloning template Text objects. It then
 * waits on a congratulations screen and scrolls the roll. When the scroll ends, Thanks fades a
 * message in and out. EndCredits can be reached from there, from the back button or from Escape;
 * it fades the camera, music and UI, calls onCreditsEnd and loads transitionLevel. _endCredits
 * keeps repeated end requests from starting a second run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;

public class Credits : MonoBehaviour
{
	[System.Serializable]
	public class Credit
	{
		public string surname;
		public string name;
		/// <summary>
		/// Index into creditGroups; Start builds only groups 0 to creditGroups.Count-1, so entries
		/// with other values never appear.
		/// </summary>
		[CreditGroup]
		public int group;
		public string additional;

		/// <summary>
		/// Formatted as "name surname"; each name line of the roll uses this.
		/// </summary>
		public string FullName { get { return name + " " + surname; } }
		public string FullNameInv { get { return surname + " " + name; } }
	}

	[InspectorNote("Credits")]
	public List<Credit> credits;
	/// <summary>
	/// Each entry is the localization id of that group's title; an empty entry gives a group with
	/// no title line.
	/// </summary>
	public List<string> creditGroups;
	public RectTransform creditRoll;
	public UnityEngine.UI.Text titleText;
	public UnityEngine.UI.Text creditText;
	public UnityEngine.UI.Text additionalText;
	public RectTransform spacer;

	[InspectorNote("Thanks")]
	public UnityEngine.UI.Text thanks;
	public string transitionLevel;
	public GameLocalization localization;
	public float delayCreditRoll = 1f;

	public string thanksMessageId = "CREDITS_THANKS";

	[HideInInspector]
	public string thanksMessage { get { return GameLocalization.GetString( thanksMessageId ); } }
	

	public UnityEngine.UI.Text congrats;
	[InspectorNote("Congrats")]
	public float congratulationsTimeout = 10;
	public string congratsMessageId = "CONGRATS_TEXT";

	[HideInInspector]
	public string congratsMessage { get { return GameLocalization.GetString( congratsMessageId ); } }
	
	[InspectorNote("References")]
	public GameObject transitionReceiver;
	public string transitionMessage;
	public Animator defocusAnimator;
	public Button backButton;
	public CanvasGroup group;
	/// <summary>
	/// Anchor point of the back button while hidden. Start places it here and slides it to the
	/// top-left corner, and EndCredits slides it back.
	/// </summary>
	public UnityEngine.Vector2 backHidden = new Vector2( -0.5f, 1f );

	/// <summary>
	/// Awake resets this to false and Start reads it, so a value only takes effect if set between
	/// those two calls.
	/// </summary>
	public bool playMusic {get;set;}

	bool showCongrats;
	/// <summary>
	/// Records that a key went down during the congratulations wait, so that its release can end
	/// the wait.
	/// </summary>
	bool anyKeyUp;

	void Awake()
	{
		playMusic = false;
		thanks.gameObject.SetActive( false );
		GameLocalization.GetString(thanks, thanksMessageId);
		GameLocalization.GetString(congrats, congratsMessageId );
		showCongrats = true;
		anyKeyUp = false;
	}

	/// <summary>
	/// Ends the congratulations wait after congratulationsTimeout seconds; a key release in Update
	/// can end it sooner.
	/// </summary>
	IEnumerator HideCongrats()
	{
		yield return new WaitForSeconds(congratulationsTimeout);
		showCongrats = false;
	}

	public System.Action onCreditsEnd;

	SoundFactoryHandle musicHandle;

	IEnumerator Start()
	{
		RectTransform back = backButton.transform as RectTransform;
		back.anchorMax = back.anchorMin = backHidden;
		group.alpha = 1f;



		// Sorting first makes FindAll below return each group's names already in alphabetical
		// order.
		Sort();


		if (playMusic)
		{
			musicHandle = SoundFactory
							.Prefetch( "MusicTrack01" )
							.Play();
		}
		else musicHandle = new SoundFactoryHandle( null, "DUMMY", "" );

		yield return CameraFade.FadeCameraIn(
			GetComponent<Camera>(),
			Color.black,
			.1f,
			1f,
			null,
			t=> {
				musicHandle.SetVolume( t );
				}
		);

		SelneVio.NextThink(5.75f, ()=>
		{
			defocusAnimator.SetTrigger("Defocus");
		});

		// The click listener is attached only when this callback runs, and EndCredits removes it
		// again.
		SelneVio.NextThink(2.75f, ()=>
		{
			RectTransform rt = backButton.transform as RectTransform;
			backButton.onClick.AddListener(HandleBackClicked);
			Vector2 startBack = rt.anchorMax;
			SelneVio.Juice(rt,
						t =>
						{
							rt.anchorMin = rt.anchorMax = Vector2.Lerp( startBack, Vector2.up, t );
						},
						.5f,
						SelneVio.Options.TweenCubicOut().Single( "Back" )
			);
		});

		
		List<Credit> credits = null;
		// For each group: a spacer clone for every group after the first, a title clone if the
		// group has a title id, then a name clone per credit, plus an additional clone when that
		// credit has one. Clones are parented under the templates' parents in creation order,
		// which sets their order on screen.
		for ( int groupIndex = 0; groupIndex < creditGroups.Count; groupIndex++ )
		{
			credits = this.credits.FindAll( c => c.group == groupIndex );
			if (groupIndex > 0)
			{
				var sp = Instantiate(spacer);
				sp.SetParent( spacer.parent );
				sp.localPosition = spacer.localPosition;
				sp.localRotation = spacer.localRotation;
				sp.localScale = spacer.localScale;
			}
			UnityEngine.UI.Text txt;

			if (!string.IsNullOrEmpty(creditGroups[groupIndex]))
			{
				txt = Instantiate( titleText );
				GameLocalization.GetString( txt, creditGroups[ groupIndex ] );
				txt.transform.SetParent(creditText.transform.parent);
				txt.transform.localPosition = Vector3.zero;
				txt.transform.localRotation = Quaternion.identity;
				txt.transform.localScale = Vector3.one;
			}

			for( int i = 0; i < credits.Count; i++ ) {
				txt = Instantiate( creditText );
				txt.text = credits[ i ].FullName;
				txt.transform.SetParent( creditText.transform.parent );
				txt.transform.localPosition = Vector3.zero;
				txt.transform.localRotation = Quaternion.identity;
				txt.transform.localScale = Vector3.one;
				if( !string.IsNullOrEmpty( credits[ i ].additional ) )
				{
					txt = Instantiate( additionalText );
					GameLocalization.GetString( txt, credits[ i ].additional );
					txt.transform.SetParent(creditText.transform.parent);
					txt.transform.localPosition = Vector3.zero;
					txt.transform.localRotation = Quaternion.identity;
					txt.transform.localScale = Vector3.one;
				}
			}
		}

		// The templates are hidden once cloning is done, so only the copies stay visible.
		creditText.gameObject.SetActive(false);
		additionalText.gameObject.SetActive(false);
		titleText.gameObject.SetActive(false);
		spacer.gameObject.SetActive(false);
		StartCoroutine(HideCongrats());

		// Waits until HideCongrats or a key release in Update clears showCongrats.
		while (showCongrats)
		{
			yield return null;
		}

		// The roll starts with its top edge at the bottom of the screen and ends with its bottom
		// edge a twentieth of its height above the top of the screen.
		Vector2 top = new Vector2(.5f, 1f);
		Vector2 bottom = new Vector2(.5f, 0f);
		Vector2 pivotTop = new Vector2(.5f, 1f);
		Vector2 pivotBottom = new Vector2(.5f, -.05f);
		SelneVio.Juice(
			creditRoll,
			t=>
			{
				creditRoll.pivot = RetroMath.Lerp( pivotTop, pivotBottom, t );
				creditRoll.anchorMax = creditRoll.anchorMin = RetroMath.Lerp( bottom, top, t );
			},
			musicHandle.IsValid() ? musicHandle.LengthFromPitch - 18f : 50,
			SelneVio.Options.UseLocalSpace()
				.CallbackEnd(go=>
				{
					StartCoroutine(Thanks());
				})
		);
	}

	IEnumerator Thanks()
	{
		thanks.gameObject.SetActive( true );
		Color a = new Color( 1, 1, 1, 0 );
		thanks.color = a;
		// The thanks text fades in over 1, holds for 15 seconds of scaled time (Space speeds this
		// up), then fades out.
		yield return SelneVio.Juice(gameObject, t=>{ thanks.color = RetroMath.Lerp( a, Color.white, t ); }, 1f);
		yield return new WaitForSeconds(15f);
		yield return SelneVio.Juice(gameObject, t=>{ thanks.color = RetroMath.Lerp( Color.white, a, t ); }, 1f);
		thanks.gameObject.SetActive( false );

		if (musicHandle == null)
			musicHandle = new SoundFactoryHandle( null, "DUMMY", "" );

		GotoCreditsEnd();
	}

	void HandleBackClicked()
	{
		GotoCreditsEnd();
	}

	IEnumerator _endCredits;
	/// <summary>
	/// Only the first call starts EndCredits and returns its coroutine; while it runs, further
	/// calls start nothing and return null.
	/// </summary>
	Coroutine GotoCreditsEnd()
	{
		if (_endCredits == null)
		{
			_endCredits = EndCredits();
			return StartCoroutine( _endCredits );
		}

		return null;
	}

	IEnumerator EndCredits()
	{
		RectTransform back = backButton.transform as RectTransform;
		backButton.onClick.RemoveListener(HandleBackClicked);
		Vector2 startBack = back.anchorMax;
		SelneVio.Juice(back,
					t =>
					{
						back.anchorMin = back.anchorMax = Vector2.Lerp( startBack, backHidden, t );
					},
					.5f,
					SelneVio.Options.TweenCubicIn().Single( "Back" )
		);

		// With no handle this is null, and combining null with fadeUiOut by + yields fadeUiOut
		// alone.
		SelneVio.JuiceFunction fadeMusicOut = musicHandle == null ? (SelneVio.JuiceFunction)null
															: t => 
															{
																musicHandle.SetVolume( 1f - t );
															};
		SelneVio.JuiceFunction fadeUiOut = t => { group.alpha = 1f - t; };
																	

		yield return CameraFade.FadeCameraOut(
			GetComponent<Camera>(),
			Color.black,
			0f,
			1f,
			null,
			fadeMusicOut + fadeUiOut
		);
		// Restores normal speed so the tenfold time scale from Space does not carry past the
		// credits.
		Time.timeScale = 1f;
		
		if (onCreditsEnd != null)
			onCreditsEnd();

		// Loads the next scene unless transitionLevel is the empty string.
		if (transitionLevel != string.Empty)
		{
			SceneManager.LoadScene( transitionLevel );
		}

		// Clearing this lets GotoCreditsEnd start a new run.
		_endCredits = null;
	}

	void Update ()
	{
		// Escape ends the credits at any point, including during congratulations; the return skips
		// the Space check for that frame.
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			GotoCreditsEnd();
			return;
		}

		// The first frame with a key down sets anyKeyUp; the first later frame with no key held
		// ends the wait. The return keeps Space from changing the time scale while congratulations
		// is shown.
		if (showCongrats && (Input.anyKey || anyKeyUp))
		{
			if (!anyKeyUp) anyKeyUp = true;
			if (!Input.anyKey && anyKeyUp)
			{
				showCongrats = false;
				anyKeyUp = false;
			}
			return;
		}
		// Holding Space runs scaled time ten times faster, and releasing it restores normal speed.
		if( Input.GetKey(KeyCode.Space) )
			Time.timeScale = 10f;
		else Time.timeScale = 1f;
	}

	[ContextMenu( "Sort credits" )]
	void Sort()
	{
		// Orders by group ascending, then by surname, then by name, using culture-sensitive
		// string.Compare; a group 0 "Bo" sorts before a group 1 "Al".
		credits.Sort(
			(a, b) =>
			{
				int i = a.group - b.group;
				if( i == 0 )
				{
					i = string.Compare( a.surname, b.surname );
					if( i == 0 )
					{
						i = string.Compare( a.name, b.name );
					}
				}
				return i;
			}
		);
	}
}
