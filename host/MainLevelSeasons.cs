// The scenery of the "mainLevel" scene that follows the season (the profile's theme), made from the game's own
// season components as a designer sets them up: woods whose snow, pumpkins, Christmas tree, blossom, leaves and
// sunlight a SeasonHandler switches, a lantern a SeasonMessenger tells, a sun glow, a sky and its reflection probe,
// mushrooms and rocks shuffled on each change, and a signpost with a localized label. Placeholder art.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class MainLevelSeasons
{
	/// <summary>Builds the scenery under root.</summary>
	public static void Build(Transform root)
	{
		Woods(root);

		// The lantern's default is a warm colour at half intensity, with no seasons because
		// LightValue turns an empty seasons argument into an empty list. Halloween (orange) and
		// Christmas (red) each get their own entry at full intensity.
		var lantern = Designer.Make("lantern", root);
		lantern.AddComponent<Light>();
		var lanternLight = lantern.AddComponent<SeasonLight>();
		lanternLight.defaultValue = LightValue(new Color(1f, 0.8f, 0.5f), 0.5f);
		lanternLight.seasonValues.Add(LightValue(new Color(1f, 0.5f, 0f), 1f, Arena.Season.Halloween));
		lanternLight.seasonValues.Add(LightValue(new Color(1f, 0.2f, 0.2f), 1f, Arena.Season.Christmas));
		lantern.AddComponent<SeasonMessenger>().function = "SetSeason";

		var glow = Designer.Add<bbFlare>("sunGlow", root);
		// The blob is named "sun" through Designer.Set on "_name". That name is what defaultBlob
		// and every seasonal entry below point at, so renaming it means renaming all of them.
		var blob = new bbFlare.FlareBlob { materials = new[] { new Material((Shader)null) { name = "glow" } } };
		Designer.Set(blob, "_name", "sun");
		glow.blobs.Add(blob);
		var seasonalFlare = glow.gameObject.AddComponent<SeasonalFlare>();
		Designer.Set(seasonalFlare, "flare", glow);
		Designer.Set(seasonalFlare, "defaultBlob", new SeasonalFlare.EnabledBlob { blobName = "sun", enabled = true });
		// Winter, Christmas and Halloween each get an entry that disables the sun blob. The other
		// seasons have no entry here, only the default, which has it enabled.
		Designer.Set(seasonalFlare, "seasonalBlobs", new[] { Arena.Season.Winter, Arena.Season.Christmas, Arena.Season.Halloween }
			.Select(s => new SeasonalFlare.SeasonableBlob { season = s, blobName = "sun", enabled = false }).ToList());

		Designer.Add<ReflectionProbe>("reflectionProbe", root);
		var sky = Designer.Add<SeasonalProbe>("sky", root);
		sky.defaultSkybox = new Material((Shader)null) { name = "skySummer" };
		sky.defaultAmbientEffect = 1f;
		// The default sky is skySummer with ambient effect 1. Winter and Halloween give their own
		// skybox with a lower effect (0.7 and 0.4). Christmas sets no skybox and only an ambient
		// effect of 0.8.
		sky.cubemapActions.Add(new SeasonalProbe.SeasonCubeMap { season = Arena.Season.Winter, skybox = new Material((Shader)null) { name = "skyWinter" }, ambientEffect = 0.7f });
		sky.cubemapActions.Add(new SeasonalProbe.SeasonCubeMap { season = Arena.Season.Christmas, ambientEffect = 0.8f });
		sky.cubemapActions.Add(new SeasonalProbe.SeasonCubeMap { season = Arena.Season.Halloween, skybox = new Material((Shader)null) { name = "skyHalloween" }, ambientEffect = 0.4f });

		var mushrooms = Designer.Add<RandomActive>("mushrooms", root);
		// Five mushroom models, mushroom0 to mushroom4, become children of the RandomActive and
		// are listed on it. The range is then set to 1 to 4 of those five.
		for (int i = 0; i < 5; i++)
			mushrooms.gameObjects.Add(Designer.Model("mushroom" + i, mushrooms.transform).gameObject);
		mushrooms.minActive = 1;
		mushrooms.maxActive = 4;

		var rocks = Designer.Add<RandomMesh>("rocks", root);
		// Each pass adds one mesh filter and one quad mesh, named rockShape0 to rockShape2. This
		// keeps filters and sharedMeshes at equal counts, three each.
		for (int i = 0; i < 3; i++)
		{
			rocks.filters.Add(Designer.Model("rock" + i, rocks.transform).GetComponent<MeshFilter>());
			var mesh = Designer.Quad();
			mesh.name = "rockShape" + i;
			rocks.sharedMeshes.Add(mesh);
		}

		var signpost = Designer.Model("signpost", root);
		Languages.Label("label", signpost.transform, "SIGN_COTTAGE");
	}

	/// <summary>The woods: one SeasonHandler over its scenery objects, the leaves' material, and its seasonable children.</summary>
	static void Woods(Transform root)
	{
		// The SeasonHandler sits on the woods object, and the snow, pumpkins and tree it switches
		// are made as its children.
		var woods = Designer.Add<SeasonHandler>("woods", root);
		var snow = Designer.Model("snow", woods.transform).gameObject;
		var pumpkins = Designer.Model("pumpkins", woods.transform).gameObject;
		var tree = ChristmasTree(woods.transform);
		// Snow is listed for both Winter and Christmas, the pumpkins for Halloween and the tree
		// for Christmas. Objects gives every season passed an entry with enabled true.
		woods.gameObjectActions.Add(Objects(snow, Arena.Season.Winter, Arena.Season.Christmas));
		woods.gameObjectActions.Add(Objects(pumpkins, Arena.Season.Halloween));
		woods.gameObjectActions.Add(Objects(tree, Arena.Season.Christmas));

		// Leaves is called once per entry and builds a new Material each time. So Halloween gets
		// its own leavesAutumn instance, and Christmas its own leavesBare, with the same names as
		// Autumn's and Winter's.
		var leaves = new SeasonHandler.SeasonActionMaterial
		{
			renderers = new List<Renderer> { Designer.Model("trees", woods.transform) },
			defaultMaterial = new Material((Shader)null) { name = "leavesSummer" },
			seasonValues = new[]
			{
				Leaves(Arena.Season.Spring, "leavesSpring"), Leaves(Arena.Season.Autumn, "leavesAutumn"), Leaves(Arena.Season.Halloween, "leavesAutumn"),
				Leaves(Arena.Season.Winter, "leavesBare"), Leaves(Arena.Season.Christmas, "leavesBare")
			}
		};
		woods.materialActions.Add(leaves);

		// The blossom is not in the handler's action lists. It carries its own SeasonClient, with
		// a single entry that enables it in Spring.
		var blossom = Designer.Model("blossom", woods.transform).gameObject.AddComponent<SeasonClient>();
		blossom.seasonValues.Add(new SeasonHandler.SeasonValueBoolean { season = Arena.Season.Spring, enabled = true });

		var sun = Designer.Make("sun", woods.transform);
		sun.AddComponent<Light>();
		var sunLight = sun.AddComponent<SeasonLight>();
		// The sun defaults to white at full intensity. Autumn is warm at 0.8, Winter and Christmas
		// share one cool entry at 0.6, and Halloween is purple at 0.3.
		sunLight.defaultValue = LightValue(Color.white, 1f);
		sunLight.seasonValues.Add(LightValue(new Color(1f, 0.7f, 0.4f), 0.8f, Arena.Season.Autumn));
		sunLight.seasonValues.Add(LightValue(new Color(0.7f, 0.8f, 1f), 0.6f, Arena.Season.Winter, Arena.Season.Christmas));
		sunLight.seasonValues.Add(LightValue(new Color(0.5f, 0.3f, 0.6f), 0.3f, Arena.Season.Halloween));
	}

	/// <summary>A tree with two strings of lights (a mesh of flares) and baubles (legacy particles).</summary>
	static GameObject ChristmasTree(Transform parent)
	{
		var tree = Designer.Model("christmasTree", parent).gameObject;
		var lights = Designer.Make("lights", tree.transform).AddComponent<ChristmasLights>();
		lights.gameObject.AddComponent<MeshFilter>();
		lights.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "led" };
		// For string i, the phase is i*0.5 and the four positions are x = j*0.2-0.3 at y =
		// 0.5+i*0.5. The red string lies at y 0.5 with x -0.3, -0.1, 0.1, 0.3, and the green one
		// at y 1.0 with phase 0.5.
		lights.lights = new[] { Color.red, Color.green }.Select((c, i) => new ChristmasLights.LightSet
		{
			name = "string" + i,
			color = c,
			phaseOffset = i * 0.5f,
			lightPositions = Enumerable.Range(0, 4).Select(j => new Vector3(j * 0.2f - 0.3f, 0.5f + i * 0.5f, 0f)).ToArray()
		}).ToArray();
		lights.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		// The curve rises linearly from 0 to 1 over one unit of time. PingPong makes it run back
		// and forth past time 1 instead of holding at 1.
		lights.curve.postWrapMode = WrapMode.PingPong;

		var baubles = Designer.Make("baubles", tree.transform).AddComponent<ChristmasBaubles>();
		baubles.gameObject.AddComponent<ParticleEmitter>();
		// The yellow and blue sets each get three child points named "bauble" plus i and j. They
		// are placed at x -0.3, 0 and 0.3, at y 0.3 for yellow and 0.8 for blue, and z -0.1.
		baubles.baubles = new[] { Color.yellow, Color.blue }.Select((c, i) => new ChristmasBaubles.BaubleSet
		{
			name = "baubles" + i,
			color = c,
			points = Enumerable.Range(0, 3).Select(j =>
			{
				var point = Designer.Make("bauble" + i + j, baubles.transform).transform;
				point.localPosition = new Vector3(j * 0.3f - 0.3f, 0.3f + i * 0.5f, -0.1f);
				return point;
			}).ToArray()
		}).ToArray();
		return tree;
	}

	/// <summary>
	/// Builds one action for a single target, with an enabled entry for each season passed. With no
	/// seasons the array is empty.
	/// </summary>
	static SeasonHandler.SeasonActionGameObject Objects(GameObject target, params Arena.Season[] seasons)
	{
		return new SeasonHandler.SeasonActionGameObject
		{
			gameObjects = new List<GameObject> { target },
			seasonValues = seasons.Select(s => new SeasonHandler.SeasonValueBoolean { season = s, enabled = true }).ToArray()
		};
	}

	static SeasonHandler.SeasonValueMaterial Leaves(Arena.Season season, string material)
	{
		return new SeasonHandler.SeasonValueMaterial { season = season, material = new Material((Shader)null) { name = material } };
	}

	static SeasonValueLight LightValue(Color color, float intensity, params Arena.Season[] seasons)
	{
		return new SeasonValueLight { color = color, intensity = intensity, seasons = seasons.ToList() };
	}
}
