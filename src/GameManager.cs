/*
 * Runs the in-game flow on top of UIManager's screen switching. It initialises shared managers,
 * spawns the player, moves between main, pause, respawn and game-over screens, counts
 * single-player lives, grants currency, and returns to the menu scene. Player deaths arrive
 * through CharacterStats.OnPlayerDestroyed while the object is enabled. Each death either ends an
 * offline game when lives run out or starts a respawn timer and shows the respawn screen a second
 * later. Respawn settings and the director are read two frames after Start and are unset before
 * then.
 */
using UnityEngine;
using System.Collections;

public class GameManager : UIManager
{
    public delegate void RecieveBonusEvent();
    public delegate void RepairEvent();

    public AudioSource bonusSource;
    public UISingleScreenBase settingsScreen;

    public GameObject timerPanel;

    private GameObject EventSystem;

    private string notificationMessage;

    private int levelRating;
    private int unlockBonus;

    /// <summary>
    /// Score points per currency unit, used as the integer 9999 in RecieveReward. For example, a
    /// score of 25000 yields 2.
    /// </summary>
    private float scoreToCrystalsPrice = 9999.99f;

    [SerializeField] private int singlePlayerRespawnCountMax;
    [SerializeField] private int singlePlayerRespawnCount;
    [SerializeField] private bool win;
    private bool rewardGiven;
    private bool gameOver;

    private bool exitPricessInitiated;

    private PlayerSpawner playerSpawner;
    private Director director;

    private float respawnCooldown;

    public static event RecieveBonusEvent OnRecieveBonus;
    public static event RepairEvent OnRepair;

    public bool Win
    {
        get { return win; }
    }
    
    public bool GameIsOver
    {
        get { return gameOver; }
    }

    public int UnlockBonus
    {
        get { return unlockBonus; }
    }

    public int SinglePlayerRespawnCount
    {
        get { return singlePlayerRespawnCount; }
    }

    private void Awake()
    {
        Application.targetFrameRate = 60;
        LocalisationManager.Initialise();
        CurrencyExpManager.Initialise();
        ScoreManager.Initialise();
        ObjectFinder.Initialise();
    }

    private void Start()
    {
        EventSystem = GameObject.Find("EventSystem");
        EventSystem.gameObject.SetActive(false);
        EventSystem.gameObject.SetActive(true);
        FindComponents();
        ShowSettingsScreen(false);
        StartCoroutine(StartUI());
    }

    private IEnumerator StartUI()
    {
        yield return null;
        yield return null;

        GetGameData();

        // Offline games spawn at once. Online games open the respawn screen; if the director
        // already reports game over they stay there without a timer, otherwise a zero-second
        // cooldown starts.
        if (PhotonNetwork.offlineMode)
        {
            playerSpawner.PlayerSpawn();
            ChangeMode(UIScreen.UIScreenType.GameMainUI);
        }
        else
        {
            Director dir = ObjectFinder.GetDirector();
            if (dir != null && dir.GameOver)
            {
                ChangeMode(UIScreen.UIScreenType.GameRespawnUI);
                yield break;
            }
            else
            {
                ChangeMode(UIScreen.UIScreenType.GameRespawnUI);
                ObjectFinder.GetUIGameTimers().StartRespawnCooldown(0);
            }
        }
    }

    public void ShowSettingsScreen(bool activate)
    {
        if (settingsScreen == null) { return; }

        if (activate)
        {
            settingsScreen.Localize();
            settingsScreen.ActivateScreen();
        }
        else
        {
            settingsScreen.DeactivateScreen();
        }
    }

    private void OnEnable()
    {
        EventsSubscribe();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        EventsUnSubscribe();
    }

    public void RespawnPlayer()
    {
        playerSpawner.PlayerSpawn();
        ChangeMode(UIScreen.UIScreenType.GameMainUI);
    }

    public void RespawnPlayerPVP()
    {
        playerSpawner.PlayerSpawn();
        ChangeMode(UIScreen.UIScreenType.GameMainUI);
    }

    private void PlayerDestroyedProcession()
    {
        if (gameOver) { return; }

        // Lives only count when the maximum is above zero, which GetGameData allows only offline.
        // For example, with a maximum of 3, the third death sends a loss for the local team
        // instead of a respawn.
        if (singlePlayerRespawnCountMax > 0)
        {
            singlePlayerRespawnCount --;

            if (singlePlayerRespawnCount <= 0)
            {
                director.SendGameOverPRC(false, PlayerSpawner.TeamId);
                return;
            }
        }

        ObjectFinder.GetUIGameTimers().StartRespawnCooldown(respawnCooldown);
        StartCoroutine(ChangeModeWithDelay(UIScreen.UIScreenType.GameRespawnUI));
    }

    private IEnumerator ChangeModeWithDelay(UIScreen.UIScreenType targetType)
    {
        // realtimeSinceStartup keeps the one-second delay independent of the time scale. The
        // switch is skipped if the game ended during the wait.
        float waitEndTime = Time.realtimeSinceStartup + 1f;
        while (Time.realtimeSinceStartup <= waitEndTime)
        {
            yield return null;
        }

        if (gameOver == false)
        {
            ChangeMode(targetType);
        }
    }

    public void BonusSoundPlay()
    {
        if (SettingsManager.enableSounds == true && bonusSource != null)
        {
            bonusSource.Play();
        }
    }

    public void GetCurrency(int currencyCount)
    {
        CurrencyExpManager.ChangeCurrencyCount(currencyCount);
        if (currencyCount > 0)
        {
            ScreenFlash.VisualiseFlash(ScreenFlash.ScreenFlashType.BonusBlue);
        }
    }

    public void GameOver(bool _win)
    {
        // Only the first call has any effect. win latches: once true, for example from
        // NewWaweHandler, a later false does not clear it.
        if (gameOver) { return; }

        if (!win)
        {
            win = _win;
        }
        ChangeMode(UIScreen.UIScreenType.GameOverUI);

        RecieveReward();

        gameOver = true;
    }

    private void RecieveReward()
    {
        // The rewardGiven guard means game over, exit and disconnect together grant currency at
        // most once. The score part uses integer division.
        if (rewardGiven ) { return; }

        int currencyCount = 0;

        int score = ScoreManager.GetScore();
        if (score >= scoreToCrystalsPrice)
        {
            currencyCount = score / (int)scoreToCrystalsPrice;
        }

        // Mission currency is added only for a win in a mode other than Deathmatch or Empty.
        if (win == true && PlayerSpawner.MyGameMode != PlayerSpawner.GameMode.Deathmatch && PlayerSpawner.MyGameMode != PlayerSpawner.GameMode.Empty)
        {
            currencyCount += MissionDataContainer.GetMissionData().currencyReward;
        }

        if (currencyCount > 0)
        {
            CurrencyExpManager.ChangeCurrencyCount(currencyCount);
        }
        rewardGiven = true;
    }

    private void SaveScoreInCloud()
    {
        // Only reports when the local user is signed in, sending the same score to two
        // leaderboards.
        if (Social.Active.localUser.authenticated)
        {
            Social.ReportScore(ScoreManager.GetScore(), "YOUR_LEADERBOARD_ID", (bool success) =>
            {
                if (success)
                {
                    Debug.Log("report scene score success");
                }
                else
                {
                    Debug.Log("fail to report scene score");
                }
            });
            Social.ReportScore(ScoreManager.GetScore(), getLeaderboard(), (bool success) =>
            {
                if (success)
                {
                    Debug.Log("report global score success");
                }
                else
                {
                    Debug.Log("fail to report global score");
                }
            });
        }
    }

    public void NewWaweHandler(int waveNum, int maxWaveNum, bool bossWave)
    {
        // Marks a win once the wave number passes the last wave. For example, with 10 waves, wave
        // 11 sets it. A maxWaveNum of 0 never does.
        if (maxWaveNum > 0 && waveNum == maxWaveNum + 1)
        {
            win = true;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape pauses from the main screen. It returns to the main screen from any other
            // screen except game over and respawn.
            if (activeUiScreen.screenType == UIScreen.UIScreenType.GameMainUI)
            {
                ChangeMode(UIScreen.UIScreenType.GamePauseUI);
            }
            else if (activeUiScreen.screenType != UIScreen.UIScreenType.GameOverUI && activeUiScreen.screenType != UIScreen.UIScreenType.GameRespawnUI)
            {
                ChangeMode(UIScreen.UIScreenType.GameMainUI);
            }
        }
    }

    public void ReloadScene()
    {
        playerSpawner.RestartGame();
    }

    protected void GetGameData()
    {
        var gameModeData = SceneLoader.GetGameModeData(PlayerSpawner.MyGameMode);
        respawnCooldown = gameModeData.respawnCooldown;

        singlePlayerRespawnCountMax = gameModeData.singlePlayerRespawnCount;
        // Online games have no life limit.
        if(!PhotonNetwork.offlineMode)
        {
            singlePlayerRespawnCountMax = 0;
        }
        singlePlayerRespawnCount = singlePlayerRespawnCountMax;

        director = ObjectFinder.GetDirector();
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        playerSpawner = ObjectFinder.GetPlayerSpawner();
    }

    private void EventsSubscribe()
    {
        CharacterStats.OnPlayerDestroyed += PlayerDestroyedProcession;
    }

    private void EventsUnSubscribe()
    {
        CharacterStats.OnPlayerDestroyed -= PlayerDestroyedProcession;
    }

    public void ExitOnDisconnect(bool localGame, bool maxPingExceeded)
    {
        // Returns early only after exit has begun. The menu reads DisconnectedMsg: 2 when the ping
        // limit was exceeded, 1 for other disconnects.
        if (exitPricessInitiated)
        {
            return;
        }

        if (!gameOver)
        {
            RecieveReward();
        }

        if (!localGame)
        {
            Debug.LogError("Disconnected, show notification on menu start");
            if (maxPingExceeded)
            {
                PlayerPrefs.SetInt("DisconnectedMsg", 2);
            }
            else
            {
                PlayerPrefs.SetInt("DisconnectedMsg", 1);
            }
            PlayerPrefs.Save();
        }

        SceneLoader.LoadLevel("menu", null);
    }

    public void exit()
    {
        // The flag is set first so that a disconnect raised while leaving does not run
        // ExitOnDisconnect and load the menu a second time.
        exitPricessInitiated = true;
        RecieveReward();

        ObjectFinder.GetDirector().SetLevelRating(false);

        if (!PhotonNetwork.offlineMode)
        {
            PhotonNetwork.LeaveRoom(true);
            PhotonNetwork.Disconnect();
        }

        SceneLoader.LoadLevel("menu", null);
    }
}
