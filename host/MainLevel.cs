// The "mainLevel" scene: the board, its cameras, the game controller with every state's menu, and the
// companions, made from the game's own components with placeholder art.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class MainLevel
{
	/// <summary>Level buttons on one page of the level select.</summary>
	const int LevelsPerPage = 12;

	/// <summary>The palette the customize menu offers and the wisp's colour indexes point into.</summary>
	static readonly Color[] Colors = { Color.white, Color.red, Color.yellow, Color.green, new Color(0f, 1f, 1f), Color.blue, new Color(1f, 0f, 1f), Color.black };

	public static void Build()
	{
		Designer.Add<EventSystem>("EventSystem");
		// Made before the main camera, so that each frame its CameraLookAt turns the camera after
		// the play state has moved it.
		var controller = Designer.Add<GameController>("GameController");

		var lookAtTarget = Designer.Make("LookAtTarget").transform;
		var menuLookAtTarget = Designer.Make("MenuLookAtTarget").transform;
		menuLookAtTarget.position = new Vector3(0f, 0f, 4f);
		var menuTransform = Designer.Make("MenuTransform").transform;
		menuTransform.position = new Vector3(0f, 3f, -6f);
		menuTransform.rotation = Quaternion.LookRotation(menuLookAtTarget.position - menuTransform.position);

		var orbit = Designer.Add<OrbitCamera>("OrbitCamera");
		orbit.transform.rotation = Quaternion.Euler(50f, 0f, 0f);

		var camera = Designer.Add<Camera>("Main Camera");
		camera.tag = "MainCamera";
		camera.gameObject.AddComponent<AudioListener>();
		camera.gameObject.AddComponent<AdvancedSepiaTone>();
		camera.gameObject.AddComponent<bbFlareLayer>();
		var look = camera.gameObject.AddComponent<CameraLookAt>();
		look.mainCamera = camera;
		look.lookAtTarget = lookAtTarget;
		look.orbit = orbit;

		var uiCamera = Designer.Add<Camera>("UI Camera");
		var canvas = Designer.Ui<Canvas>("Canvas", uiCamera.transform);

		var arena = Designer.Add<Arena>("Arena");
		Designer.Set(arena, "_levelSet", Assets.Levels);
		arena.gameCamera = camera;
		arena.mat = Designer.Model("mat", arena.transform);
		arena.back = Designer.Model("back", arena.transform);
		Designer.Fill(arena, arena.transform, 6, "skin");

		var bubbles = Designer.Add<BubbleController>("BubbleController");
		bubbles.uiCamera = uiCamera;
		bubbles.gameCamera = camera;

		var wisp = Designer.Add<Wisp>("Wisp");
		wisp.gameObject.AddComponent<Light>();
		wisp.colors = Colors;
		wisp.defaultTarget = Designer.Make("WispMenuTarget").transform;
		wisp.defaultTarget.position = wisp.transform.position = new Vector3(1.5f, 1.5f, -1.5f);
		var customizeTarget = Designer.Make("WispCustomizeTarget").transform;
		customizeTarget.position = new Vector3(-1f, 2f, -3f);
		Designer.Set(wisp, "_customizeTarget", customizeTarget);
		var trim = Designer.Model("trim", wisp.transform).gameObject.AddComponent<WispTrim>();
		trim.colors = Colors;
		trim.speed = 180f;
		Designer.Model("spark", wisp.transform).gameObject.AddComponent<WispCrawl>();

		var gesture = Designer.Add<BBGesture>("Gesture");

		var ginjah = Designer.Ui<GinjahTile>("GinjahTile", canvas.transform);
		ginjah.gameCamera = camera;
		ginjah.tileCollider = ginjah.gameObject.AddComponent<BoxCollider>();
		ginjah.animator = ginjah.gameObject.AddComponent<Animator>();

		controller.lookAtTarget = lookAtTarget;
		controller.menuLookAtTarget = menuLookAtTarget;
		controller.canvas = canvas;
		controller.gesture = gesture;
		controller.colors = Colors;
		controller.stateStart.menuTransform = menuTransform;
		controller.stateMainMenu.menuTransform = menuTransform;
		controller.stateCustomize.menuTransform = menuTransform;
		controller.statePlay.isInGame = true;
		controller.stateHelpTile.isInGame = true;
		controller.statePlay.cameraSpeed = 1f;

		controller.statePlay.buttons.flowers = new List<CollectableButton>();
		for (int i = 0; i < 3; i++)
			controller.statePlay.buttons.flowers.Add(Collectable("flower" + i, canvas.transform));
		controller.statePlay.buttons.berry = Collectable("berry", canvas.transform);

		var menuStates = new List<GameController.MenuState>();
		foreach (var field in typeof(GameController).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			var menuState = field.GetValue(controller) as GameController.MenuState;
			if (menuState == null)
				continue;
			var menu = Designer.Ui(field.Name, canvas.transform);
			menuState.menu = menu.gameObject;
			menuState.playMusic = !menuState.isInGame;
			Section(menuState, "section", new Vector3(0.5f, 0.5f), 0f);
			menuStates.Add(menuState);
		}
		LevelSelect(controller.stateLevelSelect);
		Customize(controller.stateCustomize, controller.colors.Length);
		Options(controller.stateOptions.menuSections[0].Anchor);
		camera.gameObject.AddComponent<Widescreen>();
		foreach (var menuState in menuStates)
			Designer.Fill(menuState, menuState.menuSections[0].Anchor, 4, "wispCamera", "unlockableDock");
		// Twitter and Facebook open their links through the LinkFactory.
		Designer.Set(controller.stateMainMenu.buttons.buttonTwitter.gameObject.AddComponent<LinkOnPress>(), "_linkName", "twitter");
		Designer.Set(controller.stateMainMenu.buttons.buttonFacebook.gameObject.AddComponent<LinkOnPress>(), "_linkName", "facebook");
		// A swipe to the left turns to the next page of the level select, to the right the previous one.
		gesture.swipeArcSets.Add(new BBGesture.BBGestureArcSet
		{
			name = "LeftRight",
			offset = 90f,
			swipeArcs = new List<BBGesture.BBGestureArc> { new BBGesture.BBGestureArc { name = "Right", weight = 1f }, new BBGesture.BBGestureArc { name = "Left", weight = 1f } }
		});
		HelpBubbles();
		Designer.Fill(controller, controller.transform, 1, "cursor", "bubbleCamera", "userTouchWidget", "userTouchParticleSource");
		MainLevelAudio.Build(controller, canvas.transform);
		MainLevelSeasons.Build(Designer.Make("Scenery").transform);
	}

	/// <summary>A menu section: an anchor under the state's menu that slides in from below to position.</summary>
	static RectTransform Section(GameController.MenuState menuState, string name, Vector3 position, float enterDelay)
	{
		var section = new GameController.MenuSection { position = position, hiddenPosition = new Vector3(position.x, -1f), enterDelay = enterDelay };
		var anchor = Designer.Ui(name, menuState.menu.transform);
		Designer.Set(section, "anchor", anchor);
		menuState.menuSections.Add(section);
		return anchor;
	}

	/// <summary>A panel of level slots that slides sideways between pages, with a pip per page.</summary>
	static void LevelSelect(GameController.LevelSelectState levelSelect)
	{
		var panel = Designer.Ui("levelPanel", levelSelect.menuSections[0].Anchor);
		levelSelect.levelPanel = panel.gameObject;
		levelSelect.levelButtonBase = panel.gameObject;
		levelSelect.leftPosition = new Vector3(-Screen.width, 0f, 0f);
		levelSelect.rightPosition = new Vector3(Screen.width, 0f, 0f);
		for (int i = 0; i < LevelsPerPage; i++)
			levelSelect.buttons.buttonLevelsPosition.Add(Designer.Ui("slot" + (i + 1), panel));
		levelSelect.buttons.prototype = LevelButton(panel);
		levelSelect.buttons.pips = Radio(levelSelect.menuSections[0].Anchor, "pips", Assets.Levels.Count / LevelsPerPage);
	}

	/// <summary>
	/// Tabs for theme, wing, flare and trail (customize0..3) over the dock of unlocks; the swatches sit in a
	/// section of their own (colorsAnchor), which the theme tab slides away.
	/// </summary>
	static void Customize(GameController.CustomizeState customize, int colors)
	{
		var main = customize.menuSections[0].Anchor;
		customize.buttons.customize = Radio(main, "customize", 4);
		customize.colorsAnchor = Section(customize, "colors", new Vector3(0.5f, 0.2f), 0.1f);
		customize.buttons.paintButtons = new PaintButton[colors];
		for (int i = 0; i < colors; i++)
		{
			var paint = Designer.Ui<Image>("paint" + i, customize.colorsAnchor).gameObject.AddComponent<PaintButton>();
			paint.index = i;
			customize.buttons.paintButtons[i] = paint;
		}
		customize.unlockAnchor = Designer.Ui("unlockAnchor", main);
		var dock = Designer.Ui<UnlockableDock>("unlockableDock", customize.unlockAnchor);
		dock.unlockType = Unlockable.Theme;
		dock.dragArea = dock.gameObject.AddComponent<ScrollRect>();
		dock.prototype = Designer.Ui<Image>("UnlockButton", dock.transform).gameObject.AddComponent<UnlockButton>();
		dock.prototype.dock = dock;
		dock.prototype.toggle = dock.prototype.gameObject.AddComponent<Toggle>();
		dock.prototype.toggle.group = dock.gameObject.AddComponent<ToggleGroup>();
		Designer.Fill(dock.prototype, dock.prototype.transform);
		customize.buttons.unlockableDock = dock;
	}

	/// <summary>The options' fullscreen and widescreen toggles.</summary>
	static void Options(Transform section)
	{
		var fullscreen = Designer.Ui<Toggle>("fullscreenToggle", section);
		fullscreen.gameObject.AddComponent<FullscreenToggle>().toggleButton = fullscreen;
		Designer.Ui<Toggle>("widescreenToggle", section).gameObject.AddComponent<WidescreenToggle>();
	}

	/// <summary>
	/// The levels with a Help sign get a help manager: a bubble over the sign with the level's
	/// help text until the first move.
	/// </summary>
	static void HelpBubbles()
	{
		foreach (LevelData level in Assets.Levels)
		{
			int sign = System.Array.FindIndex(level.tiles, t => t.tileType == "Help");
			if (sign < 0 || level.helpManager != null)
				continue;
			EngineLoop.CreateAssets(() =>
			{
				level.helpManager = Designer.Add<HelpManager>("HelpManager");
				level.helpManager.helpStrings = new[] { new HelpManager.HelpString { position = LevelData.GetTilePosition(sign), textStringId = level.helpStringId } };
			});
		}
	}

	static RadioButton Radio(Transform parent, string name, int options)
	{
		var radio = Designer.Ui<RadioButton>(name, parent);
		for (int i = 0; i < options; i++)
			radio.options.Add(Designer.Ui<Toggle>(name + i, radio.transform));
		return radio;
	}

	static LevelSelectButton LevelButton(Transform parent)
	{
		var button = Designer.Ui<Image>("LevelButton", parent).gameObject.AddComponent<LevelSelectButton>();
		Designer.Fill(button, button.transform, 3);
		button.gameObject.AddComponent<LevelName>();
		return button;
	}

	static CollectableButton Collectable(string name, Transform parent)
	{
		var button = Designer.Ui<Image>(name, parent).gameObject.AddComponent<CollectableButton>();
		Designer.Fill(button, button.transform);
		Designer.Make("particles", button.baseGraphic.transform).AddComponent<ParticleSystem>();
		return button;
	}

	/// <summary>Host aid for the `click` command: a level button takes the number it shows as its name, level1 for the first level.</summary>
	class LevelName : MonoBehaviour
	{
		void Update()
		{
			name = "level" + GetComponent<LevelSelectButton>().label.text;
		}
	}
}
