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
	public const string CrystalCountTextName = "CrystalCountText";
	public const string PlayerHealthSliderName = "PlayerHealthSlider";
	public const string AllyBaseHealthSliderName = "AllyBaseHealthSlider";
	public const string EnemyBaseHealthSliderName = "EnemyBaseHealthSlider";
	public const string HealthBarCanvasName = "HealthBarCanvas";
	public const string TextCanvasName = "TextCanvas";
	// The look touch pad feeds the axes PlayerController reads for looking around.
	public const string LookAxisName = "HorizontalLook";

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
		if (crystalCountText == null) { crystalCountText = FindNamed<Text>(CrystalCountTextName); }
		return crystalCountText;
	}

	public static HealthSlider GetHealthSlider()
	{
		if (healthSlider == null) { healthSlider = FindNamed<HealthSlider>(PlayerHealthSliderName); }
		return healthSlider;
	}

	public static HealthSlider GetAllyHealthSlidery()
	{
		if (allyHealthSlider == null) { allyHealthSlider = FindNamed<HealthSlider>(AllyBaseHealthSliderName); }
		return allyHealthSlider;
	}

	public static HealthSlider GetEnemyBaseHealthSlider()
	{
		if (enemyBaseHealthSlider == null) { enemyBaseHealthSlider = FindNamed<HealthSlider>(EnemyBaseHealthSliderName); }
		return enemyBaseHealthSlider;
	}

	public static ArmoryManager GetArmorymanager()
	{
		if (armoryManager == null) { armoryManager = Object.FindObjectOfType<ArmoryManager>(); }
		return armoryManager;
	}

	public static ButtonsListener GetButtonsListener()
	{
		if (buttonsListener == null) { buttonsListener = Object.FindObjectOfType<ButtonsListener>(); }
		return buttonsListener;
	}

	public static Camera GetCamera()
	{
		if (gameCamera == null) { gameCamera = FindCamera(); }
		return gameCamera;
	}

	public static Director GetDirector()
	{
		if (director == null) { director = Object.FindObjectOfType<Director>(); }
		return director;
	}

	public static DynamicCrosshair GetDynamiccCrosshair()
	{
		if (dynamicCrosshair == null) { dynamicCrosshair = Object.FindObjectOfType<DynamicCrosshair>(); }
		return dynamicCrosshair;
	}

	public static GameManager GetGameManager()
	{
		if (gameManager == null) { gameManager = Object.FindObjectOfType<GameManager>(); }
		return gameManager;
	}

	public static MenuManager GetMenuManager()
	{
		if (menuManager == null) { menuManager = Object.FindObjectOfType<MenuManager>(); }
		return menuManager;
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
		if (multiplayerUIManager == null) { multiplayerUIManager = Object.FindObjectOfType<MultiplayerUIManager>(); }
		return multiplayerUIManager;
	}

	public static PlayerSpawner GetPlayerSpawner()
	{
		if (playerSpawner == null) { playerSpawner = Object.FindObjectOfType<PlayerSpawner>(); }
		return playerSpawner;
	}

	public static Transform GetHealthBarCanvasTransform()
	{
		if (healthBarCanvasTransform == null) { healthBarCanvasTransform = FindNamed<Transform>(HealthBarCanvasName); }
		return healthBarCanvasTransform;
	}

	public static Transform GetTextCanvasTransform()
	{
		if (textCanvasTransform == null) { textCanvasTransform = FindNamed<Transform>(TextCanvasName); }
		return textCanvasTransform;
	}

	public static UIGameTimers GetUIGameTimers()
	{
		if (uiGameTimers == null) { uiGameTimers = Object.FindObjectOfType<UIGameTimers>(); }
		return uiGameTimers;
	}

	public static VehicleButton GetVehicleButton()
	{
		if (vehicleButton == null) { vehicleButton = Object.FindObjectOfType<VehicleButton>(); }
		return vehicleButton;
	}

	public static WeaponSwipeManager GetWeaponSwipeManager()
	{
		if (weaponSwipeManager == null) { weaponSwipeManager = Object.FindObjectOfType<WeaponSwipeManager>(); }
		return weaponSwipeManager;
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
			if (musicManager == null) { musicManager = Object.FindObjectOfType<MusicManager>(); }
			return musicManager;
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

	private static T FindNamed<T>(string objectName) where T : Component
	{
		GameObject go = GameObject.Find(objectName);
		return go != null ? go.GetComponent<T>() : null;
	}

	/// <summary>
	/// The GameCamera's own camera, else any camera in the scene.
	/// </summary>
	private static Camera FindCamera()
	{
		GameCamera gc = Object.FindObjectOfType<GameCamera>();
		Camera cam = gc != null ? gc.GetComponent<Camera>() : null;
		if (cam == null)
		{
			cam = Object.FindObjectOfType<Camera>();
		}
		return cam;
	}

	/// <summary>
	/// The touch pad that drives the look axes; the first touch pad when none is named for them.
	/// </summary>
	private static MyTouchPad FindTouchPadLook()
	{
		MyTouchPad[] touchPads = Object.FindObjectsOfType<MyTouchPad>();
		if (touchPads == null || touchPads.Length == 0)
		{
			return null;
		}
		for (int i = 0; i < touchPads.Length; i++)
		{
			if (touchPads[i].horizontalAxisName == LookAxisName)
			{
				return touchPads[i];
			}
		}
		return touchPads[0];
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
