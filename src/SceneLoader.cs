using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// Singleton that drives the loading screen and holds scene, game mode and difficulty lookup
/// tables.
/// </summary>
public class SceneLoader : MonoBehaviour {

	public SceneData[] sceneData;

	public Image backgroundImage; //used to set the loading screen background image.
	public Image menuLoadingImage; //used to set the loading screen background image.

   	public Text sceneNameText; //loading screen scene name
   	public Text gameModeText; //loading screen game mode name
   	public Text loadingStatusText;
	public Text gameTitleText;

	//Hier networkConst, vorgegebender Wert ändern z.B. 62355
	public int networkDnsConst;

	/// <summary>
	/// Filled once in FindElements, in the same order as sceneData, so a scene id indexes both.
	/// </summary>
	private List<string> translatedSceneNames = new List<string>(); // used to store scene titles translated
	/// <summary>
	/// Indexed by (int)PlayerSpawner.GameMode, with one entry per enum name.
	/// </summary>
	private List<GameModeData> gameModeData = new List<GameModeData>(); // used to store the data from gamemodes
	private List<DifficultyData> difficultyData = new List<DifficultyData>(); // used to store the data from difficulty
	
	private CanvasGroup canvasGroup;
	static SceneLoader _instance;
	
    static GameObject splashScreen;
   	static Slider loadingBar; // loading screen progress

    /// <summary>
    /// Static so LoadLevel can ignore requests while a load runs.
    /// </summary>
    static bool sceneLoading;
    static bool statusChanged;

	/// <summary>
	/// Five characters, set once when the prefab instance is created.
	/// </summary>
	static string sessionId;

	public static string SessionId
	{
		get
		{
			return sessionId;
		}
	}

		public static string GameName
		{
			get
			{
				return "tpsgame";
			}
		}

		//vorgegebender Wert für Networkconst
		//cutted to 5 digits
		public static int networkIdConst = 62345;
		/// <summary>
		/// Goes through Instance, so calling it may create the singleton.
		/// </summary>
		public static int NetworkDNSConst()
		{
			return Instance.networkDnsConst;
		}


  // Set loading screen background, name, and game mode, based on level selected
   // this function is used in LoadLevel
   // we can change the image according to our taste
   private void SetLoadingScreen(string _sceneName, string _modeId)
   {
		// Needed in both branches for the background sprite; an unknown name falls back to the
		// first entry.
		SceneData tmpSceneData = GetSceneDataByName (_sceneName);
		// The menu hides the scene and mode text and shows the game title instead.
		if(_sceneName == "menu")
		{
			sceneNameText.text = string.Empty;
			gameModeText.text = string.Empty;
			menuLoadingImage.enabled = true;
			gameTitleText.enabled = true;
		}
		else
		{
			gameModeText.text = GetGameModeTitle(_modeId);
			sceneNameText.text = LocalisationManager.Translate(tmpSceneData.sceneTitle);
			menuLoadingImage.enabled = false;
			gameTitleText.enabled = false;
		}

		backgroundImage.sprite = tmpSceneData.sceneSprite;
   }

	// used in LoadLevel
	// call the LevelCoroutine
   private void LoadScene(string sceneName)
   {
       splashScreen.SetActive(true);
       Debug.Log("Start scene load");
       // The previous load's splash may still be waiting or fading out.
       StopAllCoroutines();
       StartCoroutine(LevelCoroutine(sceneName));
   }

	//return scenedata based on the specified sceneName
	public SceneData GetSceneDataByName(string sceneName)
	{
		// The first match wins; an unknown name returns sceneData[0], so sceneData must not be
		// empty.
		for(int i=0; i<sceneData.Length; i++)
		{
			if(sceneData[i].sceneName == sceneName)
			{
				return sceneData[i];
			}
		}
		return sceneData[0]; // otherwise return the first index
	}

	//return sceneid based on the specified scenedata
	public string GetSceneIdInstance(SceneData _sceneData)
	{
		for (int i = 0; i < sceneData.Length; i++)
		{
			if (sceneData[i] == _sceneData)
			{
				// The scene id is the array index as text, e.g. the third entry gives "2".
				return i.ToString();
			}
		}
		// Unknown data gives "0", the same id as the first scene.
		return "0";
	}
		
	// return scenedata based on stringid
	public SceneData GetSceneDataInstance(string _stringId)
	{
		int id;
		// A non-numeric id parses as 0 and resolves to the first scene.
		int.TryParse(_stringId, out id);
		if(id < sceneData.Length)
		{
			return sceneData[id];
		}
		return null;
	}

	//return the scene title translated based on stringid
	public string GetSceneTitleInstance(string _stringId)
	{
		int id;
		int.TryParse(_stringId, out id);
		if (id < translatedSceneNames.Count)
		{
			return translatedSceneNames[id];
		}
		return null;
	}

	//return the game mode title translated based on stringid
	public string GetGameModeTitleInstance(string _stringId)
	{
		int id;
		int.TryParse (_stringId, out id);	
		// The id is not clamped; it must lie within the game mode enum range.
		return gameModeData[id].translatedName;
	}

	//return the game mode title translated based on gameMode
	public string GetGameModeTitleInstance(PlayerSpawner.GameMode _gameMode)
	{
		return gameModeData[(int)_gameMode].translatedName;
	}

	//return game mode data based on gameMode
	public GameModeData GetGameModeDataInstance(PlayerSpawner.GameMode _gameMode)
	{
		return gameModeData[(int)_gameMode];
	}

		//return game mode data based on stringid
		public PlayerSpawner.GameMode GetGameModeInstance(string _stringId)
		{
			int id;
			int.TryParse(_stringId, out id);
			// The cast is unchecked, so any parsed integer becomes a GameMode value.
			return (PlayerSpawner.GameMode) id;
		}

	//return the difficulty title translated based on stringid
	public string GetDifficultyTitleInstance(string _stringId)
	{
		int id;
		int.TryParse (_stringId, out id);	
		return difficultyData[id].translatedName;
	}

	//return the difficulty title translated based on difficulty
	public string GetDifficultyTitleInstance(PlayerSpawner.Difficulty _difficulty)
	{
		return difficultyData[(int)_difficulty].translatedName;
	}

		//return game difficulty based on stringid
		public PlayerSpawner.Difficulty GetDifficultyInstance(string _stringId)
		{
			int id;
			int.TryParse(_stringId, out id);
			return (PlayerSpawner.Difficulty) id;
		}

   //Waits a frame, then shows the splash screen while loading a scene
   //to give the illusion of a seemless transition
   // we can use another loading image screen here
   IEnumerator LevelCoroutine(string sceneName)
   {
       splashScreen.SetActive(true);
       canvasGroup.alpha = 1;
       loadingStatusText.text = "加载...";
       statusChanged = false;
       sceneLoading = true;

       // Waiting one frame lets the splash screen draw before loading starts.
       yield return null;
       
       AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
       async.allowSceneActivation = true;

		while(!async.isDone) 
       {
           if(loadingBar != null)
           {
               // Unity reports up to 0.9 until activation, so 0.5 shows 55 and 0.9 shows 99.
               loadingBar.value = (async.progress * 110);
           }

           // Past 0.89 loading is finished; statusChanged makes the text switch only once.
           if(async.progress > 0.89f && !statusChanged)
           {
               loadingStatusText.text = "就快到了...";
               statusChanged = true;
           }
           yield return null;
       }

       // Cleared only after isDone, so LoadLevel stays blocked for the whole load.
       sceneLoading = false;
       SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
		loadingBar.value = (100);

       // The splash stays opaque for 0.7 s, then fades over 0.3 s.
       float totalLifeTime = 1; //total lifetime
       float fadeTime = 0.3f; //fadeout

       float lifetime = 0;
       while(lifetime < (totalLifeTime-fadeTime))
       {
           lifetime += Time.deltaTime;
           yield return null;
       }

       lifetime = 0;
       while(lifetime < fadeTime)
       {
           // Alpha falls linearly: 0.15 s into the fade it is 0.5.
           canvasGroup.alpha = 1-(lifetime/fadeTime);
           lifetime += Time.deltaTime;
           yield return null;
       }

       // The splash object is only hidden, so the next load can reuse it.
       splashScreen.SetActive(false);
   }

   		//find the UI element
   	void FindElements()
   	{
   		// Elements are found by the names "LoadingScreen" and "LoadingBar"; renaming them in the
   		// prefab breaks the lookup.
   		canvasGroup = GetComponentInChildren<CanvasGroup>();
   		Transform[] children = GetComponentsInChildren<Transform>();
		
   		for(int i=0; i<children.Length; i++)
   		{
   			if(children[i].name == "LoadingScreen")
   			{
   				splashScreen = children[i].gameObject;
   			}

   			if(children[i].name == "LoadingBar")
   			{
   			    loadingBar = children[i].GetComponent<Slider>();
   			}
   		}
		 
		for(int i=0; i<sceneData.Length; i++)
   		{
   			translatedSceneNames.Add(LocalisationManager.Translate(sceneData[i].sceneTitle));
   		}

		//get the string values of the PlayerSpawner.GameModeEnum
		string[] gameModeString = System.Enum.GetNames(typeof(PlayerSpawner.GameMode));

		//iterate as much as the enum lenght and just create 
		for(int i=0; i< gameModeString.Length; i++)
		{
			gameModeData.Add(CreateNewGameModeData(i));
		}
        //get the string values of the PlayerSpawner.Difficulty
        string[] gameDifficultyString = System.Enum.GetNames(typeof (PlayerSpawner.Difficulty));

        //iterate as much as the enum lenght and just create 
        for (int i = 0; i < gameDifficultyString.Length; i++)
        {
            difficultyData.Add(new DifficultyData(i, GetDifficultyTitleTranslated((PlayerSpawner.Difficulty) i)));
        }
   		
        //Session and Token generator
        var sb = new StringBuilder();
        // Each of the five characters is chosen by one random byte modulo the alphabet length.
        string allowedChars = "XJ4UKM28xBz452tMdYGUrheB8B3zk4sp";
        using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            byte[] randomByte = new byte[1];
            for (var i = 0; i < 5; i++) {
                rng.GetBytes(randomByte);
                sb.Append(allowedChars[randomByte[0] % allowedChars.Length]);
            }
        }
           sessionId = sb.ToString();

   		// Kept hidden until LoadScene shows it.
   		splashScreen.SetActive(false);
   	}

		private GameModeData CreateNewGameModeData(int _id)
		{
			// Arguments follow GameModeData's constructor order; modes 6, 7 and 9 to 14 have no
			// name, and default covers anything past 14.
			switch(_id)
			{
				case 0: return new GameModeData(_id, 8, 0, 3, "TEAM DEATHMATCH", false, true, false, true); 
				case 1: return new GameModeData(_id, 8, 0, 3, "DEATHMATCH", false, false, true, true); 
				case 2: return new GameModeData(_id, 4, 5, 7, "DEFENCE", true, false, false, false); 
				case 3: return new GameModeData(_id, 4, 5, 7, "COOP ASSAULT", true, false, false, false); 
				case 4: return new GameModeData(_id, 4, 2, 3, "SURVIVE", true, false, false, false); 
				case 5: return new GameModeData(_id, 8, 0, 7, "PVP ASSAULT", false, true, false, true); 
				case 6: return new GameModeData(_id, 8, 0, 3, null, false, false, false, false); 
				case 7: return new GameModeData(_id, 8, 0, 3, null, false, false, false, false); 
				case 8: return new GameModeData(_id, 2, 0, 5, "TRAINING", false, false, false, false); 
				case 9: return new GameModeData(_id, 1, 0, 3, null, false, false, false, false); 
				case 10: return new GameModeData(_id, 1, 0, 3, null, false, false, false, false); 
				case 11: return new GameModeData(_id, 8, 0, 3, null, false, false, false, false); 
				case 12: return new GameModeData(_id, 8, 0, 3, null, false, false, false, false); 
				case 13: return new GameModeData(_id, 8, 0, 3, null, false, false, false, false); 
				case 14: return new GameModeData(_id, 8, 0, 3, null, false, false, false, false); 
				default: return new GameModeData(_id, 8, 0, 3, null, false, false, false, true);
			}
		}

		//return the difficulty title
		private string GetDifficultyTitleTranslated(PlayerSpawner.Difficulty _difficulty)
		{
			switch (_difficulty)
			{
				case PlayerSpawner.Difficulty.Easy: return "EASY";
				case PlayerSpawner.Difficulty.Medium: return "MEDIUM"; 
				case PlayerSpawner.Difficulty.Hard: return "HARD";
			}

			// Any difficulty other than the three named ones gets a null title.
			return null;
		}

    //Use this function to load new level
    public static void LoadLevel(string sceneName, string modeId)
    {
        // A request made during a load is dropped, not queued.
        if(sceneLoading)
        {
            return;
        }
        Instance.SetLoadingScreen(sceneName, modeId);
        Instance.LoadScene(sceneName);
    }

	//return sceneid based on scenedata
	public static string GetSceneId(SceneData _sceneData)
	{
		return Instance.GetSceneIdInstance(_sceneData);
	}

	//return scenedata based on the stringid
	public static SceneData GetSceneData(string _stringId)
	{
		return Instance.GetSceneDataInstance(_stringId);
	}

	//return the scenetitle based on the stringid
	public static string GetSceneTitle(string _stringId)
	{
		return Instance.GetSceneTitleInstance(_stringId);
	}

	//return the game mode based on the stringid
	public static PlayerSpawner.GameMode GetGameMode(string _stringId)
	{
		return Instance.GetGameModeInstance(_stringId);
	}

	//return the game mode title based on the stringid
	public static string GetGameModeTitle(string _stringId)
	{
		return Instance.GetGameModeTitleInstance(_stringId);
	}

	//return the game mode title based on the game mode
	public static string GetGameModeTitle(PlayerSpawner.GameMode _gameMode)
	{
		return Instance.GetGameModeTitleInstance(_gameMode);
	}

	//return game mode data based on gameMode
	public static GameModeData GetGameModeData(PlayerSpawner.GameMode _gameMode)
	{
		return Instance.GetGameModeDataInstance(_gameMode);
	}

	//return the difficulty based on the stringid
	public static PlayerSpawner.Difficulty GetDifficulty(string _stringId)
	{
		return Instance.GetDifficultyInstance(_stringId);
	}

	//return the difficulty title based on the stringid
	public static string GetDifficultyTitle(string _stringId)
	{
		return Instance.GetDifficultyTitleInstance(_stringId);
	}

	//return the difficulty title based on the difficulty
	public static string GetDifficultyTitle(PlayerSpawner.Difficulty _difficulty)
	{
		return Instance.GetDifficultyTitleInstance(_difficulty);
	}

    public static SceneLoader Instance
    {
        get
        {
            // Unity's bool check treats a destroyed object as missing, so it is looked up again.
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(SceneLoader)) as SceneLoader;
     
                if (!_instance)
                {
                    // Requires a "SceneLoader" prefab in a Resources folder; only this path runs
                    // FindElements and DontDestroyOnLoad.
                    GameObject SceneLoaderObject = Instantiate(Resources.Load<GameObject>("SceneLoader"));
   					_instance = SceneLoaderObject.GetComponent<SceneLoader>();
                    SceneLoaderObject.name = "(singleton) "+ typeof(SceneLoader).ToString();
   					_instance.FindElements();
                    DontDestroyOnLoad(SceneLoaderObject);
                }
            }
            return _instance;
      }
   }
}
