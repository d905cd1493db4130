// The scenes around mainLevel: splash, intro, the load screen, the credits, the end-game credits and the demo
// end, made from the game's own components with placeholder art.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class FrontScenes
{
	/// <summary>Fades in and out, then loads the next build index.</summary>
	public static void Splash()
	{
		var camera = MainCamera();
		var splash = camera.gameObject.AddComponent<SplashScreen>();
		splash.incrementLevel = true;
		splash.canSkipHold = true;
		splash.fader = Designer.Model("fader", camera.transform);
		splash.animationObject = Designer.Add<Animation>("logo");
		splash.animationObject.playAutomatically = false;
		splash.animationObject.clip = Designer.Clip("logo", 2f);
		splash.animationName = "logo";
	}

	/// <summary>The intro clip, or the Skip clip a key starts, ends with EndIntro.</summary>
	public static void Intro()
	{
		MainCamera();
		var intro = Designer.Add<Intro>("Intro");
		intro.animator = intro.gameObject.AddComponent<Animator>();
		intro.animator.runtimeAnimatorController = new RuntimeAnimatorController(Designer.Clip("intro", 8f, "EndIntro"),
			Designer.Clip("Skip", 0.5f, "EndIntro")) { defaultState = "intro" };
	}

	/// <summary>
	/// Loads mainLevel behind a progress bar with tips; on the first start it waits for a language pick.
	/// The picker's buttons are clones the game makes; each takes its locale's code as its name.
	/// </summary>
	public static void MainLevelLoad()
	{
		var camera = MainCamera();
		var canvas = Designer.Ui<Canvas>("Canvas", null).transform;
		var wisp = Designer.Add<Wisp>("Wisp");
		wisp.gameObject.AddComponent<Light>();
		wisp.colors = new[] { Color.white, Color.yellow, Color.green, Color.blue };
		wisp.inert = true;
		var picker = Designer.Ui<RawImage>("LanguagePicker", canvas).gameObject.AddComponent<LanguagePicker>();
		var prototype = Designer.Button("language", picker.transform).gameObject.AddComponent<LanguageButton>();
		prototype.gameObject.AddComponent<LocaleName>();
		Designer.Set(prototype, "_languageName", prototype.GetComponentInChildren<Text>());
		Designer.Set(picker, "_prototype", prototype);
		picker.gameObject.SetActive(false);
		var load = Designer.Add<LoadScreen>("LoadScreen");
		Designer.Set(load, "_wisp", wisp);
		Designer.Set(load, "_wispCamera", camera);
		Designer.Set(load, "_languagePicker", picker);
		Designer.Set(load, "_loadTime", 3f);
		Designer.Set(load, "_startPosition", new Vector3(0.1f, 0.1f, 0f));
		Designer.Set(load, "_endPosition", new Vector3(0.9f, 0.1f, 0f));
		Designer.Fill(load, canvas);
		Languages.LoadScreen(canvas);
	}

	/// <summary>The credit roll; Back, Escape or the end of the thanks return to mainLevel.</summary>
	public static void Credits()
	{
		CreditRoll(MainCamera("Credits"));
	}

	/// <summary>The closing stinger: granny, then an animation whose end barks and hands over to the credits.</summary>
	public static void EndGameCredits()
	{
		var stinger = MainCamera("StingerCamera");
		var credits = CreditRoll(Designer.Add<Camera>("Credits"));
		var end = Designer.Add<GameEnd>("GameEnd");
		end.granny = Designer.Model("granny", end.transform).gameObject;
		end.stingerCamera = new List<Camera> { stinger };
		end.creditCamera = new List<Camera> { credits.GetComponent<Camera>() };
		end.credits = credits;
		var animation = end.gameObject.AddComponent<Animation>();
		animation.playAutomatically = false;
		animation.clip = Designer.Clip("stinger", 3f, "Bark");
	}

	/// <summary>After a delay, any key fades out and returns to mainLevel.</summary>
	public static void DemoEnd()
	{
		var click = MainCamera().gameObject.AddComponent<ClickToLevel>();
		click.autoTransition = true;
		click.levelName = "mainLevel";
		Designer.Fill(click, click.transform);
	}

	/// <summary>Credits on the camera's object, with the templates under the roll and a few placeholder credits.</summary>
	static Credits CreditRoll(Camera camera)
	{
		var canvas = Designer.Ui<Canvas>("Canvas", camera.transform);
		var credits = camera.gameObject.AddComponent<Credits>();
		credits.creditRoll = Designer.Ui("creditRoll", canvas.transform);
		credits.titleText = Designer.Ui<Text>("titleText", credits.creditRoll);
		credits.creditText = Designer.Ui<Text>("creditText", credits.creditRoll);
		credits.additionalText = Designer.Ui<Text>("additionalText", credits.creditRoll);
		credits.spacer = Designer.Ui("spacer", credits.creditRoll);
		credits.group = canvas.gameObject.AddComponent<CanvasGroup>();
		credits.defocusAnimator = canvas.gameObject.AddComponent<Animator>();
		credits.defocusAnimator.runtimeAnimatorController = new RuntimeAnimatorController(Designer.Clip("Defocus", 1f));
		credits.creditGroups = new List<string> { "Design", "Programming", "Art and sound" };
		credits.credits = new List<Credits.Credit>
		{
			new Credits.Credit { name = "The", surname = "team", group = 0 },
			new Credits.Credit { name = "The", surname = "team", group = 1 },
			new Credits.Credit { name = "The", surname = "team", group = 2, additional = "Placeholder art" }
		};
		credits.transitionLevel = "mainLevel";
		credits.backButton = Designer.Button("backButton", canvas.transform);
		Designer.Fill(credits, canvas.transform, 1, "transitionReceiver");
		return credits;
	}

	/// <summary>The scene's EventSystem and its main camera.</summary>
	static Camera MainCamera(string name = "Main Camera")
	{
		Designer.Add<EventSystem>("EventSystem");
		var camera = Designer.Add<Camera>(name);
		camera.tag = "MainCamera";
		camera.gameObject.AddComponent<AudioListener>();
		return camera;
	}

	/// <summary>Host aid for the `click` command: a language button clone takes its locale's code as its name.</summary>
	class LocaleName : MonoBehaviour
	{
		void Start()
		{
			var locale = typeof(LanguageButton).GetField("_locale", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GetComponent<LanguageButton>());
			if (locale != null)
				name = ((GameLocalization.Locale)locale).code;
		}
	}
}
