using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The host's part of the scenes: each builder creates only the root objects that the scene's
/// scripts find by name, tag or type; the rest comes from the Resources prefabs.
/// Tests call RegisterAll() too, then load a scene by name.
/// </summary>
public static class Scenes
{
	/// <summary>The boot scene (the log calls it "StartScene"): AutoSceneLoader loads "menu".</summary>
	public const string StartScene = "StartScene";
	public const string Menu = "menu";
	public const string GDPR = "GDPR";
	public const string AppodealDemo = "AppodealDemo";
	public const string MenuPrefab = "MainMenu";
	/// <summary>The menu scene's object with the MenuManager: the Android host answers it with UnitySendMessage("MainMenuUI", "GetCount").</summary>
	public const string MenuObjectName = "MainMenuUI";
	public const string GDPRPrefab = "GDPRConsent";
	/// <summary>The game scene's HUD with its GameManager, and the per-scene network setup.</summary>
	public const string GameManagerPrefab = "GameManager";
	public const string PlayerSpawnerPrefab = "PlayerSpawner";
	/// <summary>A map's lights, weather, water and ground with its GraphicsSettingsHelper (the settings find it in their Awake).</summary>
	public const string MapEnvironmentPrefab = "MapEnvironment";
	/// <summary>The menu's PlayerSpawner, set up for the background demo battle (DirectorDemo).</summary>
	public const string MenuPlayerSpawnerPrefab = "MenuPlayerSpawner";

	/// <summary>The map scenes named by the SceneLoader prefab's SceneData (room "map" = index).</summary>
	public static readonly string[] Maps = {
		"game_level0", "game_level1", "game_level2", "game_level3", "game_level4",
		"game_level5", "game_level6", "game_level7", "game_level8", "game_level9"
	};

	/// <summary>The layers of the gun's muzzle check (CollisionChecker), of the bonus pickups and of the
	/// vehicles' enter spheres (ControlChangeSphere).</summary>
	public const int MuzzleCheckLayer = 15;
	public const int BonusLayer = 16;
	public const int VehicleSphereLayer = 17;

	/// <summary>
	/// Registers the scenes and sets the layer collision matrix: neither a bonus flying to the player
	/// nor a vehicle's enter sphere touches his muzzle check.
	/// </summary>
	public static void RegisterAll()
	{
		Physics.IgnoreLayerCollision(MuzzleCheckLayer, BonusLayer);
		Physics.IgnoreLayerCollision(MuzzleCheckLayer, VehicleSphereLayer);
		Engine.RegisterScene(StartScene, BuildStartScene);
		Engine.RegisterScene(Menu, BuildMenu);
		Engine.RegisterScene(GDPR, BuildGDPR);
		Engine.RegisterScene(AppodealDemo, BuildAppodealDemo);
		foreach (string map in Maps)
		{
			string sceneName = map;
			Engine.RegisterScene(sceneName, () => BuildMap(sceneName));
		}
	}

	public static void BuildStartScene()
	{
		new GameObject("AutoSceneLoader").AddComponent<AutoSceneLoader>();
	}

	/// <summary>
	/// Main menu: EventSystem, camera presets, the camera, the ad wrapper and the menu prefab
	/// (MenuManager with its screens) as the scene's "MainMenuUI" object.
	/// </summary>
	public static void BuildMenu()
	{
		BuildEventSystem();
		BuildCameraPositions(
			Preset(CameraStaticPosition.CameraPosType.DefaultCenter, new Vector3(0f, 2f, -6f), 10f),
			Preset(CameraStaticPosition.CameraPosType.DefaultArmoryMain, new Vector3(0f, 1.8f, -4f), 5f),
			Preset(CameraStaticPosition.CameraPosType.DefaultArmoryPlayer, new Vector3(1f, 1.5f, -3f), 5f),
			Preset(CameraStaticPosition.CameraPosType.DefaultArmoryWeapon, new Vector3(0.5f, 1.2f, -1.5f), 0f),
			Preset(CameraStaticPosition.CameraPosType.DefaultArmorySupport, new Vector3(-1f, 2f, -3f), 10f),
			Preset(CameraStaticPosition.CameraPosType.DefaultArmoryVehicle, new Vector3(0f, 3f, -8f), 15f));
		BuildCamera();
		new GameObject("AdManager").AddComponent<AdManager>();
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>(MenuPrefab)).name = MenuObjectName;
		BuildMenuDemo();
	}

	/// <summary>
	/// The background demo battle: the demo's spawn point and "Respawn" points in front of the menu
	/// camera, and the PlayerSpawner (demo mode in "menu"), which spawns DirectorDemo (it spawns the
	/// AI copy of the player's character, again after it falls).
	/// </summary>
	private static void BuildMenuDemo()
	{
		Point("PlayerSpawnPosPVE", new Vector3(0f, 0f, 15f));
		Vector3[] respawns = { new Vector3(-12f, 0f, 35f), new Vector3(12f, 0f, 35f), new Vector3(0f, 0f, 40f) };
		for (int i = 0; i < respawns.Length; i++)
		{
			Point("RespawnPoint" + i, respawns[i]).tag = "Respawn";
		}
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>(MenuPlayerSpawnerPrefab));
	}

	/// <summary>Consent dialog: GDPRmanager with its two pop-ups (GDPRconsentMain, GDPRconsentYes).</summary>
	public static void BuildGDPR()
	{
		BuildEventSystem();
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>(GDPRPrefab));
	}

	/// <summary>Consent known: initialise the ads and go on to the menu.</summary>
	public static void BuildAppodealDemo()
	{
		BuildEventSystem();
		new GameObject("AutoSceneLoader").AddComponent<AutoSceneLoader>();
	}

	/// <summary>
	/// A map: camera presets, the camera, player and base spawn points, "Respawn" points, then the
	/// GameManager (HUD screens) and the PlayerSpawner, which spawn the director and the player.
	/// </summary>
	public static void BuildMap(string sceneName)
	{
		BuildEventSystem();
		BuildCameraPositions(
			Preset(CameraStaticPosition.CameraPosType.DefaultCenter, new Vector3(0f, 20f, -20f), 40f),
			Preset(CameraStaticPosition.CameraPosType.DefaultTeam1, new Vector3(0f, 20f, -40f), 30f),
			Preset(CameraStaticPosition.CameraPosType.DefaultTeam2, new Vector3(0f, 20f, 40f), 30f));
		BuildCamera();

		Point("PlayerSpawnPosPVE", new Vector3(0f, 0f, -20f));
		Point("PlayerSpawnPosAssault1", new Vector3(0f, 0f, -30f));
		Point("PlayerSpawnPosAssault2", new Vector3(0f, 0f, 30f));
		Point("BaseSpawnPos1", new Vector3(0f, 0f, -40f));
		Point("BaseSpawnPos2", new Vector3(0f, 0f, 40f));
		// The ground (its top just under y = 0): thrown grenades and other bodies land on it.
		GameObject ground = Point("Ground", new Vector3(0f, -0.51f, 0f));
		ground.transform.localScale = new Vector3(400f, 1f, 400f);
		ground.AddComponent<BoxCollider>();
		Vector3[] respawns = {
			new Vector3(-25f, 0f, 10f), new Vector3(25f, 0f, 10f),
			new Vector3(-25f, 0f, 30f), new Vector3(25f, 0f, 30f)
		};
		for (int i = 0; i < respawns.Length; i++)
		{
			Point("RespawnPoint" + i, respawns[i]).tag = "Respawn";
		}

		UnityEngine.Object.Instantiate(Resources.Load<GameObject>(MapEnvironmentPrefab));
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>(GameManagerPrefab));
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PlayerSpawnerPrefab));
	}

	// ------------------------------------------------------------------ pieces

	public static GameObject BuildEventSystem()
	{
		GameObject go = new GameObject("EventSystem");
		go.AddComponent<EventSystem>();
		return go;
	}

	private struct CameraPreset
	{
		public CameraStaticPosition.CameraPosType type;
		public Vector3 position;
		public float pitch;
	}

	private static CameraPreset Preset(CameraStaticPosition.CameraPosType type, Vector3 position, float pitch)
	{
		return new CameraPreset { type = type, position = position, pitch = pitch };
	}

	/// <summary>"CameraPositions" with one CameraStaticPosition child per preset (GameCamera finds them).</summary>
	private static GameObject BuildCameraPositions(params CameraPreset[] presets)
	{
		GameObject root = new GameObject("CameraPositions");
		foreach (CameraPreset preset in presets)
		{
			GameObject go = new GameObject(preset.type.ToString());
			go.transform.SetParent(root.transform);
			go.transform.position = preset.position;
			go.transform.rotation = Quaternion.Euler(preset.pitch, 0f, 0f);
			go.AddComponent<CameraStaticPosition>().cameraPosType = preset.type;
		}
		return root;
	}

	/// <summary>The scene camera; built after "CameraPositions", which GameCamera's Awake looks up.</summary>
	private static GameObject BuildCamera()
	{
		GameObject go = new GameObject("GameCamera");
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.AddComponent<GameCamera>();
		return go;
	}

	private static GameObject Point(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		return go;
	}
}
