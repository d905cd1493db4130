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

		var lookAtTarget = Designer.Make("LookAtTarget").transform;
		var menuLookAtTarget = Designer.Make("MenuLookAtTarget").transform;
		menuLookAtTarget.position = new Vector3(0f, 0f, 4f);
		var menuTransform = Designer.Make("MenuTransform").transform;
		menuTransform.position = new Vector3(0f, 3f, -6f);
		menuTransform.rotation = Quaternion.Euler(20f, 0f, 0f);

		var orbit = Designer.Add<OrbitCamera>("OrbitCamera");
		orbit.transform.rotation = Quaternion.Euler(50f, 0f, 0f);

		var camera = Designer.Add<Camera>("Main Camera");
		camera.tag = "MainCamera";
		camera.gameObject.AddComponent<AudioListener>();
		camera.gameObject.AddComponent<AdvancedSepiaTone>();
		var look = camera.gameObject.AddComponent<CameraLookAt>();
		look.mainCamera = camera;
		look.lookAtTarget = lookAtTarget;
		look.orbit = orbit;

		var uiCamera = Designer.Add<Camera>("UI Camera");
		var canvas = Designer.Ui<Canvas>("Canvas", uiCamera.transform);

		var arena = Designer.Add<Arena>("Arena");
		typeof(Arena).GetField("_levelSet", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(arena, Assets.Levels);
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
		typeof(Wisp).GetField("_customizeTarget", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wisp, customizeTarget);
		var trim = Designer.Model("trim", wisp.transform).gameObject.AddComponent<WispTrim>();
		trim.colors = Colors;
		trim.speed = 180f;
		Designer.Model("spark", wisp.transform).gameObject.AddComponent<WispCrawl>();

		var gesture = Designer.Add<BBGesture>("Gesture");

		var ginjah = Designer.Ui<GinjahTile>("GinjahTile", canvas.transform);
		ginjah.gameCamera = camera;
		ginjah.tileCollider = ginjah.gameObject.AddComponent<BoxCollider>();
		ginjah.animator = ginjah.gameObject.AddComponent<Animator>();

		var controller = Designer.Add<GameController>("GameController");
		controller.lookAtTarget = lookAtTarget;
		controller.menuLookAtTarget = menuLookAtTarget;
		controller.canvas = canvas;
		controller.gesture = gesture;
		controller.colors = Colors;
		controller.stateStart.menuTransform = menuTransform;
		controller.stateMainMenu.menuTransform = menuTransform;
		controller.stateCustomize.menuTransform = menuTransform;
		controller.statePlay.isInGame = true;
		controller.statePlay.cameraSpeed = 1f;

		var levelSelect = controller.stateLevelSelect.buttons;
		var page = Designer.Ui("LevelPage", canvas.transform);
		for (int i = 0; i < LevelsPerPage; i++)
			levelSelect.buttonLevelsPosition.Add(Designer.Ui("Level" + (i + 1), page));
		levelSelect.prototype = LevelButton(page);
		levelSelect.pips = Radio("pips", page, Assets.Levels.Count / LevelsPerPage);
		controller.stateCustomize.buttons.customize = Radio("customize", canvas.transform, 4);
		controller.stateCustomize.buttons.paintButtons = new PaintButton[controller.colors.Length];
		for (int i = 0; i < controller.colors.Length; i++)
		{
			var paint = Designer.Ui<Image>("paint" + i, canvas.transform).gameObject.AddComponent<PaintButton>();
			paint.index = i;
			controller.stateCustomize.buttons.paintButtons[i] = paint;
		}
		controller.statePlay.buttons.flowers = new List<CollectableButton>();
		for (int i = 0; i < 3; i++)
			controller.statePlay.buttons.flowers.Add(Collectable("flower" + i, canvas.transform));
		controller.statePlay.buttons.berry = Collectable("berry", canvas.transform);

		foreach (var field in typeof(GameController).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			var menuState = field.GetValue(controller) as GameController.MenuState;
			if (menuState == null)
				continue;
			var menu = Designer.Ui(field.Name, canvas.transform);
			menuState.menu = menu.gameObject;
			menuState.playMusic = !menuState.isInGame;
			var section = new GameController.MenuSection { position = new Vector3(0.5f, 0.5f), hiddenPosition = new Vector3(0.5f, -1f) };
			typeof(GameController.MenuSection).GetField("anchor", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(section, Designer.Ui("section", menu));
			menuState.menuSections.Add(section);
			Designer.Fill(menuState, section.Anchor, 4, "wispCamera", "unlockableDock");
		}
		var customize = controller.stateCustomize;
		customize.colorsAnchor = customize.menuSections[0].Anchor;
		var dock = Designer.Ui<UnlockableDock>("unlockableDock", customize.colorsAnchor);
		dock.dragArea = dock.gameObject.AddComponent<ScrollRect>();
		dock.prototype = Designer.Ui<Image>("UnlockButton", dock.transform).gameObject.AddComponent<UnlockButton>();
		dock.prototype.dock = dock;
		dock.prototype.toggle = dock.prototype.gameObject.AddComponent<Toggle>();
		Designer.Fill(dock.prototype, dock.prototype.transform);
		customize.buttons.unlockableDock = dock;
		Designer.Fill(controller, controller.transform, 1, "cursor", "bubbleCamera", "userTouchWidget", "userTouchParticleSource");
		MainLevelAudio.Build(controller, canvas.transform);
		MainLevelSeasons.Build(Designer.Make("Scenery").transform);
	}

	static RadioButton Radio(string name, Transform parent, int options)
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
		return button;
	}

	static CollectableButton Collectable(string name, Transform parent)
	{
		var button = Designer.Ui<Image>(name, parent).gameObject.AddComponent<CollectableButton>();
		Designer.Fill(button, button.transform);
		Designer.Make("particles", button.baseGraphic.transform).AddComponent<ParticleSystem>();
		return button;
	}
}
