using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using VacuumShaders.TerrainToMesh;

public class MenuManager : UIManager
{
#region MenuSpecificVariables
	public GameObject backButton;
	public UISingleScreenBase disconnectedNotificationScreen;
	public UISingleScreenBase disconnectedPingNotificationScreen;
	public UISingleScreenBase loginGooglePlayScreen;
	public UISingleScreenBase getCrystalsScreen;
	public UISingleScreenBase playerStatsScreen;
	
	public string startState="menu";
	public static string MidState{get{return "&G}";}}
	public static string EndState{get{return "}6z";}}
	
	protected GameObject EventSystem;
	
	protected int _levelsUnlocked;
	protected int targetUnlocked;
	protected int currentModelPrice;

	protected UISingleScreenBase activeSingleScreen;

	protected AdManager adManager;
#endregion

#region UnityCallBacks
	void Awake()
	{
		Application.targetFrameRate = 60;

		CurrencyExpManager.Initialise();
		LocalisationManager.Initialise();

		ObjectFinder.Initialise();

		FindComponents();

		UnlockStartContent();

		EventSystem.gameObject.SetActive(false);
		EventSystem.gameObject.SetActive(true);

		CheckDisconectedMessage();
	}

	void Start () 
	{
		Time.timeScale = 1f;

		GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultCenter);

		StartCoroutine(StartUI());
	}

	public void Rate()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.tpsgame");
	}

	
	public void MoreGames()
	{
		Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID");
	}

	private void CheckDisconectedMessage()
	{
		int i = PlayerPrefs.GetInt("DisconnectedMsg",0);

		if(i > 0)
		{
			if(i == 1 && disconnectedNotificationScreen != null)
			{
				LocalisationManager.Initialise(disconnectedNotificationScreen.gameObject);
				disconnectedNotificationScreen.ActivateScreen();
			}
			else if(i == 2 && disconnectedPingNotificationScreen != null)
			{
				LocalisationManager.Initialise(disconnectedPingNotificationScreen.gameObject);
				disconnectedPingNotificationScreen.ActivateScreen();
			}

			PlayerPrefs.SetInt("DisconnectedMsg",0);
			PlayerPrefs.Save();
		}
	}

	public void ShowGetCrystalsScreen()
	{
		ADManager.Instance.ShowVideo("AddCount","MainMenuUI","GetCount");
	}

	public void GetCount()
	{
		CurrencyExpManager.ChangeCurrencyCount(1);
	}

	public void ShowPlayerStatsScreen()
	{
		if(playerStatsScreen != null && !playerStatsScreen.ScreenActivated)
		{
			if(activeSingleScreen != null && activeSingleScreen.ScreenActivated)
			{
				activeSingleScreen.DeactivateScreen();
			}

			LocalisationManager.Initialise(playerStatsScreen.gameObject);
			activeSingleScreen = playerStatsScreen.ActivateScreen();
		}

		CheckBackButtonStatus();
	}

	public void ShowLoginScreen(bool show)
	{
		if(loginGooglePlayScreen == null)
		{
			return;
		}

		if(show && !loginGooglePlayScreen.ScreenActivated)
		{
			LocalisationManager.Initialise(loginGooglePlayScreen.gameObject);
			activeSingleScreen = loginGooglePlayScreen.ActivateScreen();
		}
		else if(!show)
		{
			loginGooglePlayScreen.DeactivateScreen();
			activeSingleScreen = null;
		}
	}

	public void ShowAd(string type)
	{
		adManager.ShowVideoAds();
	}
	
	protected IEnumerator ShowFlashEffect(Image image)
	{
		CanvasGroup canvasGroup = image.GetComponent<CanvasGroup>();
		
		float showTime = 0f;
		float maxShowTime = 1f;
		while(showTime<maxShowTime)
		{
			canvasGroup.alpha = (maxShowTime-showTime)/maxShowTime;
			showTime+=Time.deltaTime;
			yield return null;
		}
		
		yield break;
	}

	public override void ShowSignInButton(bool show)
	{
		for(int i=0;i<uiScreens.Length;i++)
		{
			if(uiScreens[i].screenType == UIScreen.UIScreenType.MenuSettingsUI)
			{
				uiScreens[i].GetComponent<UIScreenSettings>().ShowSignInButton(show);
				return;
			}
		}
	}

	public void	ShowNotification(int changeCount)
	{
		if(changeCount>0)
		{
			GoBack();
		}
	}
	#endregion
	
	IEnumerator StartUI()
	{
		yield return null;
		yield return null;
		ChangeMode(UIScreen.UIScreenType.MenuMainUI);
	}
	
	#region ButtonCallBacks
	public void exit()
	{
		PlayerPrefs.SetInt("GetSplash",1);
		PlayerPrefs.Save();
		Application.Quit();
	}
	#endregion

	//new ADS
	public void videoAdSuccess()
	{
		CurrencyExpManager.ChangeCurrencyCount(1);
	}
	
	public void videoAdFail()
	{
		ChangeMode(UIScreen.UIScreenType.GameNoAdUI);
	}

	public void videoAdSkipped()
	{
		ChangeMode(UIScreen.UIScreenType.Previous);
	}


	//Games Service
	public void Share()
	{
#if UNITY_ANDROID
		if(Application.platform == RuntimePlatform.Android)
		{
			string shareMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("ShareMessageText");
			
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
			intentObject.Call<AndroidJavaObject>("setType", "text/plain");
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareMessage);
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call("startActivity", intentObject);
		}
#endif
	}
	
	public override void ShowLeaderboard()
	{
		if(Social.Active.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			ShowLoginScreen(true);
		}
	}
	
	public void SaveGameInCloud()
	{
		if(Social.Active.localUser.authenticated)
		{
			ChangeMode(UIScreen.UIScreenType.MenuMainUI);
		}
		else
		{
			ShowLoginScreen(true);
		}
	}
	
	public void ShowGPLoginDialog()
	{
		ShowLoginScreen(true);
	}
	
	private void UnlockStartContent()
	{
		if(PlayerPrefs.GetInt("game_level"+19,0) == 0)
		{
			PlayerPrefs.SetInt("game_level"+19,1);
		}

		if(PlayerPrefs.GetInt("game_level"+0,0) == 0)
		{
			PlayerPrefs.SetInt("game_level"+0,1);
		}

		if(PlayerPrefs.GetInt("PlayerModelUnlocked_"+0,0) == 0)
		{
			PlayerPrefs.SetInt("PlayerModelUnlocked_"+0,1);
		}

		if(PlayerPrefs.GetInt("PlayerModelUnlocked_"+1,0) == 0)
		{
			PlayerPrefs.SetInt("PlayerModelUnlocked_"+1,1);
		}
		if(PlayerPrefs.GetInt("DroneModelUnlocked_"+0,0) == 0)
		{
			PlayerPrefs.SetInt("DroneModelUnlocked_"+0,1);		
		}
		
		if(PlayerPrefs.GetInt("WeapUnl_"+0,0) == 0)
		{
			PlayerPrefs.SetInt("WeapUnl_"+0,1);
		}
		
		if(PlayerPrefs.GetInt("WeapUnl_"+20,0) == 0)
		{
			PlayerPrefs.SetInt("WeapUnl_"+20,1);
		}
		
		if(PlayerPrefs.GetInt("WeapUnl_"+30,0) == 0)
		{
			PlayerPrefs.SetInt("WeapUnl_"+30,1);
		}

		if(PlayerPrefs.GetInt("MatUnl_"+0,0) == 0)
		{
			PlayerPrefs.SetInt("MatUnl_"+0,1);
		}

		PlayerPrefs.Save();
	}
	
	public void GoBack()
	{
		if(activeSingleScreen != null && activeSingleScreen.ScreenActivated)
		{
			activeSingleScreen.DeactivateScreen();
			activeSingleScreen = null;
			CheckBackButtonStatus();
		}
		else if(activeUiScreen.screenType == UIScreen.UIScreenType.MenuLevelSelectUI || 
		   		activeUiScreen.screenType == UIScreen.UIScreenType.MenuSettingsUI ||
		   		activeUiScreen.screenType == UIScreen.UIScreenType.MenuSupportUI
		   		)
		{
			ChangeMode(UIScreen.UIScreenType.Previous);
		}
		else if(activeUiScreen.screenType == UIScreen.UIScreenType.MenuArmoryUI)
		{
			if(ObjectFinder.GetArmorymanager().ActiveItemType == ArmoryManager.ItemType.Armory)
			{
				ChangeMode(UIScreen.UIScreenType.Previous);
				GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultCenter);
			}
			else
			{
				ObjectFinder.GetArmorymanager().CloseShop();
			}
		}
		else if(activeUiScreen.screenType == UIScreen.UIScreenType.MenuMultiplayerUI)
		{
			ObjectFinder.GetMultiplayerUIManager().ActivateMainMultiplayerScreen();
		}		
	}

	public override void CheckBackButtonStatus()
	{
		base.CheckBackButtonStatus();

		if(backButton == null)
		{
			return;
		}

		if(activeUiScreen.screenType == UIScreen.UIScreenType.MenuMainUI && activeSingleScreen == null)
		{
			backButton.SetActive(false);
		}
		else
		{
			backButton.SetActive(true);
		}
	}
	#region ScreenControRelated
	void OnEnable()
	{
		eventsSubscribe();
	}
	void OnDisable()
	{		
		eventsUnSubscribe();
		StopAllCoroutines();
	}
	
	void eventsSubscribe()
	{
		AdManager.onVideoAdShowFinished+=videoAdSuccess;
		AdManager.onVideoAdShowFailed+=videoAdFail;
		AdManager.onVideoAdShowSkipped+=videoAdSkipped;

		CurrencyExpManager.OnChangeCrystalsCount+=ShowNotification;
	}
	
	void eventsUnSubscribe()
	{
		AdManager.onVideoAdShowFinished-=videoAdSuccess;
		AdManager.onVideoAdShowFailed-=videoAdFail;
		AdManager.onVideoAdShowSkipped-=videoAdSkipped;

		CurrencyExpManager.OnChangeCrystalsCount-=ShowNotification;
	}
	#endregion
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GoBack();
		}
	}
	
	public void OnApplicationPause(bool paused)
	{
		PlayerPrefs.SetInt("GetSplash",1);
	}
	
	#region FindComponents
	protected override void FindComponents()
	{
		base.FindComponents();

		EventSystem = GameObject.Find("EventSystem");
		adManager = FindObjectOfType<AdManager>();
		clickSource = transform.GetComponent<AudioSource>();
	}
	#endregion	
}
