using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene registry: finds the scene's managers and HUD objects once and caches them. Every getter
/// looks again when its cached object is missing or destroyed (a new scene, or objects such as the
/// Director that are network-instantiated later). Named objects are found by these names:
/// "CrystalCountText", "PlayerHealthSlider", "AllyBaseHealthSlider", "EnemyBaseHealthSlider",
/// "HealthBarCanvas", "TextCanvas"; the rest by type.
/// </summary>
public static class ObjectFinder
{
	private const string CrystalCountTextName = "CrystalCountText";
	private const string PlayerHealthSliderName = "PlayerHealthSlider";
	private const string AllyBaseHealthSliderName = "AllyBaseHealthSlider";
	private const string EnemyBaseHealthSliderName = "EnemyBaseHealthSlider";
	private const string HealthBarCanvasName = "HealthBarCanvas";
	private const string TextCanvasName = "TextCanvas";
	// The look touch pad feeds the axes PlayerController reads for looking around.
	private const string LookAxisName = "HorizontalLook";

	private static Text crystalCountText;
	private static HealthSlider healthSlider;
	private static HealthSlider allyHealthSlider;
	private static HealthSlider enemyBaseHealthSlider;
	private static ArmoryManager armoryManager;
	private static ButtonsListener buttonsListener;
	private static Camera gameCamera;
	private static Director director;
	private static DynamicCrosshair dynamicCrosshair;
	private static GameManager gameManager;
	private static MenuManager menuManager;
	private static MultiplayerUIManager multiplayerUIManager;
	private static PlayerSpawner playerSpawner;
	private static Transform healthBarCanvasTransform;
	private static Transform textCanvasTransform;
	private static UIGameTimers uiGameTimers;
	private static VehicleButton vehicleButton;
	private static WeaponSwipeManager weaponSwipeManager;
	private static WeaponSpecialButtonHelper[] weaponSpecialButtonHelpers;
	private static MusicManager musicManager;
	private static MyTouchPad touchPadLook;

	/// <summary>
	/// Forgets every cached object and finds the current scene's objects again.
	/// </summary>
	public static void Initialise()
	{
		crystalCountText = FindNamed<Text>(CrystalCountTextName);
		healthSlider = FindNamed<HealthSlider>(PlayerHealthSliderName);
		allyHealthSlider = FindNamed<HealthSlider>(AllyBaseHealthSliderName);
		enemyBaseHealthSlider = FindNamed<HealthSlider>(EnemyBaseHealthSliderName);
		armoryManager = Object.FindObjectOfType<ArmoryManager>();
		buttonsListener = Object.FindObjectOfType<ButtonsListener>();
		gameCamera = FindCamera();
		director = Object.FindObjectOfType<Director>();
		dynamicCrosshair = Object.FindObjectOfType<DynamicCrosshair>();
		gameManager = Object.FindObjectOfType<GameManager>();
		menuManager = Object.FindObjectOfType<MenuManager>();
		multiplayerUIManager = Object.FindObjectOfType<MultiplayerUIManager>();
		playerSpawner = Object.FindObjectOfType<PlayerSpawner>();
		healthBarCanvasTransform = FindNamed<Transform>(HealthBarCanvasName);
		textCanvasTransform = FindNamed<Transform>(TextCanvasName);
		uiGameTimers = Object.FindObjectOfType<UIGameTimers>();
		vehicleButton = Object.FindObjectOfType<VehicleButton>();
		weaponSwipeManager = Object.FindObjectOfType<WeaponSwipeManager>();
		weaponSpecialButtonHelpers = Object.FindObjectsOfType<WeaponSpecialButtonHelper>();
		musicManager = Object.FindObjectOfType<MusicManager>();
		touchPadLook = FindTouchPadLook();
	}

	/// <summary>
	/// The menu scene runs the background demo battle.
	/// </summary>
	public static bool GetDemoMode()
	{
		return SceneManager.GetActiveScene().name == "menu";
	}

	public static Text CrystalCountText()
	{
		return FoundNamed(ref crystalCountText, CrystalCountTextName);
	}

	public static HealthSlider GetHealthSlider()
	{
		return FoundNamed(ref healthSlider, PlayerHealthSliderName);
	}

	public static HealthSlider GetAllyHealthSlidery()
	{
		return FoundNamed(ref allyHealthSlider, AllyBaseHealthSliderName);
	}

	public static HealthSlider GetEnemyBaseHealthSlider()
	{
		return FoundNamed(ref enemyBaseHealthSlider, EnemyBaseHealthSliderName);
	}

	public static ArmoryManager GetArmorymanager()
	{
		return Found(ref armoryManager);
	}

	public static ButtonsListener GetButtonsListener()
	{
		return Found(ref buttonsListener);
	}

	public static Camera GetCamera()
	{
		if (gameCamera == null) { gameCamera = FindCamera(); }
		return gameCamera;
	}

	public static Director GetDirector()
	{
		return Found(ref director);
	}

	public static DynamicCrosshair GetDynamiccCrosshair()
	{
		return Found(ref dynamicCrosshair);
	}

	public static GameManager GetGameManager()
	{
		return Found(ref gameManager);
	}

	public static MenuManager GetMenuManager()
	{
		return Found(ref menuManager);
	}

	/// <summary>
	/// The game scene's manager when there is one, else the menu's.
	/// </summary>
	public static UIManager GetUIManager()
	{
		UIManager uiManager = GetGameManager();
		if (uiManager == null)
		{
			uiManager = GetMenuManager();
		}
		return uiManager;
	}

	public static MultiplayerUIManager GetMultiplayerUIManager()
	{
		return Found(ref multiplayerUIManager);
	}

	public static PlayerSpawner GetPlayerSpawner()
	{
		return Found(ref playerSpawner);
	}

	public static Transform GetHealthBarCanvasTransform()
	{
		return FoundNamed(ref healthBarCanvasTransform, HealthBarCanvasName);
	}

	public static Transform GetTextCanvasTransform()
	{
		return FoundNamed(ref textCanvasTransform, TextCanvasName);
	}

	public static UIGameTimers GetUIGameTimers()
	{
		return Found(ref uiGameTimers);
	}

	public static VehicleButton GetVehicleButton()
	{
		return Found(ref vehicleButton);
	}

	public static WeaponSwipeManager GetWeaponSwipeManager()
	{
		return Found(ref weaponSwipeManager);
	}

	/// <summary>
	/// Every special-action button of the HUD; looked up again when none was found or one is gone.
	/// </summary>
	public static WeaponSpecialButtonHelper[] WeaponSpecialButtonHelpers()
	{
		if (weaponSpecialButtonHelpers == null || weaponSpecialButtonHelpers.Length == 0 || AnyDestroyed(weaponSpecialButtonHelpers))
		{
			weaponSpecialButtonHelpers = Object.FindObjectsOfType<WeaponSpecialButtonHelper>();
		}
		return weaponSpecialButtonHelpers;
	}

	public static MusicManager MusicManager
	{
		get
		{
			return Found(ref musicManager);
		}
	}

	public static MyTouchPad TouchPadLook
	{
		get
		{
			if (touchPadLook == null) { touchPadLook = FindTouchPadLook(); }
			return touchPadLook;
		}
	}

	/// <summary>
	/// The cached object, looked up again by type when it is missing or destroyed.
	/// </summary>
	private static T Found<T>(ref T cache) where T : Object
	{
		if (cache == null) { cache = Object.FindObjectOfType<T>(); }
		return cache;
	}

	private static T FoundNamed<T>(ref T cache, string objectName) where T : Component
	{
		if (cache == null) { cache = FindNamed<T>(objectName); }
		return cache;
	}

	private static T FindNamed<T>(string objectName) where T : Component
	{
		GameObject go = GameObject.Find(objectName);
		return go != null ? go.GetComponent<T>() : null;
	}

	/// <summary>
	/// The GameCamera's own camera.
	/// </summary>
	private static Camera FindCamera()
	{
		GameCamera gc = Object.FindObjectOfType<GameCamera>();
		return gc != null ? gc.GetComponent<Camera>() : null;
	}

	/// <summary>
	/// The touch pad that drives the look axes.
	/// </summary>
	private static MyTouchPad FindTouchPadLook()
	{
		MyTouchPad[] touchPads = Object.FindObjectsOfType<MyTouchPad>();
		for (int i = 0; i < touchPads.Length; i++)
		{
			if (touchPads[i].horizontalAxisName == LookAxisName)
			{
				return touchPads[i];
			}
		}
		return null;
	}

	private static bool AnyDestroyed(Object[] objects)
	{
		for (int i = 0; i < objects.Length; i++)
		{
			if (objects[i] == null)
			{
				return true;
			}
		}
		return false;
	}
}
