/*
 * Sets up the local player's session when a scene starts. It makes sure a room exists, falling
 * back to an offline room, and reads the game mode and ids. The master client or an offline client
 * spawns the mode's director, and every client spawns its own networked score counter. Characters
 * are later spawned or respawned at mode-dependent spawn points, and the player can move into and
 * out of another controlled object. Mode, team, player ids, the active character and the score
 * counter are static, so other code reaches them through the static properties. Online clients
 * also measure their ping, and the master may hand its role to a player with a lower ping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerSpawner : Photon.PunBehaviour
{
    /// <summary>
    /// PUN prefab
    /// </summary>
    public GameObject playerPrefab;

    [Space(10)]
    public GameObject directorDemo;
    public GameObject directorSurvive;
    public GameObject directorDefence;
    public GameObject directorDeathmatch;
    public GameObject directorAssault;
    public GameObject directorTraining;

    /// <summary>
    /// Read from PlayerPrefs on each spawn, with 0 when nothing is saved.
    /// </summary>
    private int playerModelId;

    /// <summary>
    /// Set by GetGameSettings and changed by SetTeam. Other code reads it through the static
    /// TeamId.
    /// </summary>
    [SerializeField]
    private static int teamId;
    [SerializeField]
    private static int playerId;
    private static GameMode gameMode;
    [SerializeField]
    private bool localGame;
    /// <summary>
    /// These three flags are copied from GameModeData in GetGameSettings. Initiaziled turns true
    /// only after they are set.
    /// </summary>
    private static bool teamBasedGameMode;
    private static bool pvpGameMode;
    private static bool individulaBasedGameMode;
    private static bool initiaziled;

    /// <summary>
    /// True only when the active scene is "menu". It hands the spawned character to AI control,
    /// leaves the camera alone and keeps the nickname unchanged.
    /// </summary>
    private bool demo;

    /// <summary>
    /// The locally controlled object: the spawned character, or the object passed to
    /// ChangeActivePlayer. It is null between a despawn and the next spawn.
    /// </summary>
    public static GameObject myActivePlayer;
    public static NetworkScoreCounter myScoreCounter;
    private PlayerController ownerPlayerController;
    private NetworkAgent networkAgent;
    private Ai ai;

    private GameObject[] respawnPositions;
    private GameObject[] players;
    private GameObject playerSpawnPosPVE;
    private GameObject playerSpawnPosAssault_1;
    private GameObject playerSpawnPosAssault_2;
    private string sceneName;
    private string mySceneName;
    private string playerName;
    private int connectedPlayerId;
    private GameManager gameManager;

    private float waitTime;
    /// <summary>
    /// Prevents a second PingChecker coroutine from starting while one is already sampling.
    /// </summary>
    private bool pingCheckerRunning;
    /// <summary>
    /// Set when a high ping forced the disconnect, and passed on to GameManager in
    /// OnDisconnectedFromPhoton.
    /// </summary>
    private bool maxPingExceeded;

    private bool randomSpawnPos;
    private Transform spawnPosTransform;
    private Transform spawnPosPVETransform;
    private Transform spawnPosAssaultTransform;

    /// <summary>
    /// Assigned in Start, not in Awake.
    /// </summary>
    public static PlayerSpawner Instance;

    private List<NetworkScoreCounter> networkScoreCounters;
    private NetworkScoreCounter networkScoreCounter;
    /// <summary>
    /// Reused buffer that GetSpawnPositionPVP clears on each call.
    /// </summary>
    private List<Transform> enemyTransforms = new List<Transform>();

    public delegate void PlayerTeamChange(int newTeamId);
    public static event PlayerTeamChange OnPlayerTeamChange;

    public enum Difficulty { Easy, Medium, Hard, Empty };
    public enum GameMode { TeamDeathmatch=0 ,Deathmatch, Defence, CoopAssault, Survive, TeamAssault, PlaceHolder1, PlaceHolder2, Training, Single ,Demo ,PlaceHolder4, PlaceHolder5, PlaceHolder6, Empty};



    #region Properties



    public static GameMode MyGameMode
    {
        set { gameMode = value; }
        get { return gameMode; }
    }
    public static bool PvpGameMode
    {
        get { return pvpGameMode; }
    }
    public static bool TeamBasedGameMode
    {
        get { return teamBasedGameMode; }
    }
    public static bool IndividulaBasedGameMode
    {
        get { return individulaBasedGameMode; }
    }
    public static bool Initiaziled
    {
        get { return initiaziled; }
    }


    public bool LocalGame
    {
        set { localGame = value; }
        get { return localGame; }
    }
    public static int PlayerId
    {
        set { playerId = value; }
        get { return playerId; }
    }
    public static int TeamId
    {
        set { teamId = value; }
        get { return teamId; }
    }

    public PlayerController OwnerPlayerController
    {
        get { return ownerPlayerController; }
    }

    /// <summary>
    /// Requires a current active player that carries CharacterStats.
    /// </summary>
    public float CorrectedMaxHealth
    {
        get { return myActivePlayer.GetComponent<CharacterStats>().CorrectedMaxHealth; }
    }

    #endregion

    // Use this for initialization
    private void Awake()
    {
        // ObjectFinder must be initialised before FindComponents asks it for the GameManager.
        // Awake runs before any Start, so the spawn markers and the demo flag are ready when Start
        // uses them.
        ObjectFinder.Initialise();
        FindComponents();
    }
    private void Start ()
    {
        Instance = this;


        Debug.LogWarning("Connected to network: <Color=Blue><b> " + (!PhotonNetwork.offlineMode) + " </b></Color>", this);

        // The menu demo always forces offline mode. Other scenes create an offline room only when
        // no room has been joined, so an online room keeps online mode.
        if (demo)
        {
            PhotonNetwork.offlineMode = true;
            if (!PhotonNetwork.inRoom)
            {
                PhotonNetwork.CreateRoom("oflineRoom");
            }
        }
        else
        {
            // doublecheck for oflineMode
            if (!PhotonNetwork.inRoom)
            {
                PhotonNetwork.offlineMode = true;
                PhotonNetwork.CreateRoom("oflineRoom");
            }
        }



        // Syncronize scene loading for all players
        PhotonNetwork.automaticallySyncScene = true;
        // Resumes the message queue that LoadMyScene pauses before a scene load.
        PhotonNetwork.isMessageQueueRunning = true;


        // Get mode settings and spawn director

        if (PhotonNetwork.offlineMode)
        {
            // Offline, the settings come from the mission data and the director is spawned
            // locally.
            GetGameSettings(true);
            SpawnDirector();
        }
        else
        {
            GetGameSettings(false);
            // Only the master spawns the director and tells the other clients to load this scene.
            // The RPC goes to Others so the master does not reload itself.
            if (PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.room.IsVisible = true;
                photonView.RPC("LoadMyScene", PhotonTargets.Others, SceneManager.GetActiveScene().name);
                SpawnDirector();
            }

            // Every online client samples its ping, not only the master.
            if (!pingCheckerRunning)
            {
                StartCoroutine(PingChecker());
            }
        }

        string value = PhotonNetwork.player.NickName;
        // The default name gets the player id appended, e.g. "Player 3", so default-named players
        // can be told apart.
        // The menu demo leaves the player's name alone.
        if (value == "Player" && !demo)
        {
            value = "Player " + PlayerId;
            PhotonNetwork.player.NickName = value;
        }
        // Runs after GetGameSettings so the counter starts with the final player id and the
        // initial team. Team balancing may change the team a few frames later.
        SpawnScoreCounter(PlayerId, TeamId, value);

        PhotonNetwork.sendRate = 20;
        PhotonNetwork.sendRateOnSerialize = 15;

        PhotonNetwork.player.SetScore(0);
    }

    #region [RPC] methods

    /// <summary>
    /// Only the master acts. It destroys all networked objects and reloads the current scene.
    /// Because automaticallySyncScene was set in Start, the other clients follow the load.
    /// </summary>
    public void RestartGame()
    {
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("I am master client. Restarting scene!");
            PhotonNetwork.DestroyAll();
            PhotonNetwork.LoadLevel(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// The message is always shown locally first. With isSpam set it is never sent to others.
    /// </summary>
    public void SendChatRPC(int messageType, bool isSpam = false)
    {
        ChatRPC(playerId, teamId, messageType);
        if (!isSpam)
        {
            photonView.RPC("ChatRPC", PhotonTargets.Others, playerId, teamId, messageType);
        }
    }

    /// <summary>
    /// Sync scene
    /// </summary>
    /// <param name="sceneName"></param>
    [PunRPC]
    public void LoadMyScene(string sceneName)
    {
        // Pausing the queue keeps incoming messages from being handled while the level loads. The
        // new scene's spawner turns the queue back on in Start.
        PhotonNetwork.isMessageQueueRunning = false;
        PhotonNetwork.LoadLevel(sceneName);
    }

    [PunRPC]
    public void ChatRPC(int _playerId, int _teamId, int _messageType)
    {
        NetworkMsgVisualizer.ShowChatMessage(_playerId, _teamId, _messageType);
    }

    #endregion

    /// <summary>
    /// Locally, the mode comes from the mission data, the "menu" scene overrides it to Demo, and
    /// playerId is 0. Online, the mode comes from the room's "mode" property and playerId is the
    /// Photon player ID. In individual modes the team equals the player id, so each player is a
    /// team of one: player 3 gets team 3.
    /// </summary>
    private void GetGameSettings(bool _localGame)
    {
        // for decode game settings :)

        if (_localGame)
        {
            MissionData missionData = MissionDataContainer.GetMissionData();
            MyGameMode = missionData.gameMode;

            if (sceneName == "menu")
            {
                MyGameMode = GameMode.Demo;
            }

            playerId = 0;
        }
        else
        {
            if (PhotonNetwork.room != null)
            {
                //decode game mode
                string newModeString = PhotonNetwork.room.CustomProperties["mode"].ToString();
                MyGameMode = SceneLoader.GetGameMode(newModeString );

                //decode team id
                playerId = PhotonNetwork.player.ID;
            }
        }

        teamId = 0;

        GameModeData gameModeData = SceneLoader.GetGameModeData(MyGameMode);

        pvpGameMode = gameModeData.pvpGameMode;
        teamBasedGameMode = gameModeData.teamBasedGameMode;
        individulaBasedGameMode = gameModeData.individulaBasedGameMode;
        if (individulaBasedGameMode) { teamId = playerId; }

        if (teamBasedGameMode)
        {
            // Team balancing is deferred to a coroutine rather than done inline.
            StartCoroutine(SetTeamOnStart());
        }

        initiaziled = true;
    }

    // Prevent player from being radar report disabled
    IEnumerator SetTeamOnStart()
    {
        yield return null;
        yield return null;

        TeamSwitch();
    }

    private void SpawnDirector()
    {
        // The lobby scene gets no director.
        if (sceneName == "lobby") return;

        // Removes any directors already present, so only the one spawned below remains.
        GameObject[] ol_directors = GameObject.FindGameObjectsWithTag("Director");
        if(ol_directors.Length != 0)
        {
            foreach (GameObject director_ in ol_directors)
            {
                Destroy(director_);
            }
        }

        GameObject directorPrefab = null;

        // The two deathmatch modes share one prefab, and so do the two assault modes. Survive and
        // any unlisted mode use directorSurvive.
        switch (gameMode)
        {
            case GameMode.TeamDeathmatch:
                directorPrefab = directorDeathmatch;
                break;
            case GameMode.Deathmatch:
                directorPrefab = directorDeathmatch;
                break;
            case GameMode.Defence:
                directorPrefab = directorDefence;
                break;
            case GameMode.CoopAssault:
                directorPrefab = directorAssault;
                break;
            case GameMode.TeamAssault:
                directorPrefab = directorAssault;
                break;
            case GameMode.Training:
                directorPrefab = directorTraining;
                break;
            case GameMode.Single:
                directorPrefab = directorSurvive;
                break;
            case GameMode.Demo:
                directorPrefab = directorDemo;
                break;
            default:
                directorPrefab = directorSurvive;
                break;
        }

        // Spawned by prefab name as a scene object owned by the room rather than a player. PUN
        // lets only the master client do this, and offline the local client is the master.
        PhotonNetwork.InstantiateSceneObject(directorPrefab.name, Vector3.zero, Quaternion.identity, 0, null);
    }
    private void SpawnScoreCounter(int newPlayerId, int newTeamId, string newPlayername)
    {
        int newLevel = ExperienceVisualizer.GetLevel();
        // Instantiated by name and owned by the local player. Its reference is kept in the static
        // myScoreCounter.
        var obj = PhotonNetwork.Instantiate("ScoreCounter", Vector3.zero, Quaternion.identity, 0);
        myScoreCounter = obj.GetComponent<NetworkScoreCounter>();
        myScoreCounter.SetScoreCounter(newLevel, newPlayerId, newTeamId, newPlayername);
    }


    /// <summary>
    /// Counts the score counters on team 0 and on team 1, and moves this player only when its own
    /// team is strictly larger. Example: 3 on team 0 and 2 on team 1 moves a team-0 player to team
    /// 1. With 2 and 2 nobody moves. Teams other than 0 and 1 are not counted and never switched.
    /// </summary>
    public void TeamSwitch()
    {
        int countTeam0 = 0;
        int countTeam1 = 0;

        networkScoreCounters = NetworkScoreCounter.NetworkScoreCounters;
        for (int i = 0; i < networkScoreCounters.Count; i++)
        {
            networkScoreCounter = networkScoreCounters[i];
            if (networkScoreCounter.teamId == 0)
            {
                countTeam0++;
            }
            else if (networkScoreCounter.teamId == 1)
            {
                countTeam1++;
            }
        }

        // switch to another team if last team has less players
        if (teamId == 0)
        {
            if (countTeam0 > countTeam1)
            {
                SetTeam(1);
                // Blue is shown for a move to team 1 and Red for a move to team 0.
                NotificationsManager.ShowNotification(NotificationsManager.NotificationType.Blue);
            }
        }
        else if (teamId == 1)
        {
            if (countTeam1 > countTeam0)
            {
                SetTeam(0);
                NotificationsManager.ShowNotification(NotificationsManager.NotificationType.Red);
            }
        }
    }

    private void SetTeam(int newTeamId)
    {
        Debug.Log("Set team: " + newTeamId);

        // The static id is updated before the listeners run, so anything reading TeamId inside
        // OnPlayerTeamChange sees the new team.
        TeamId = newTeamId;
        myScoreCounter.SetTeam(newTeamId);
        SearchableCharacter.SetTeam(PlayerId, newTeamId);

        if (OnPlayerTeamChange != null)
        {
            OnPlayerTeamChange(newTeamId);
        }
    }

    /// <summary>
    /// Overload with an int parameter for int-taking event handlers. The model still comes from
    /// PlayerPrefs inside PlayerSpawn().
    /// </summary>
    public void PlayerSpawn(int modelNum)
    {
        PlayerSpawn();
    }

    /// <summary>
    /// Requires a current active player. Its health, ammo and ability data are saved, then it is
    /// destroyed, and newPlayerModel takes over the camera, the radar and control.
    /// RestoreActivePlayer reverses this.
    /// </summary>
    public void ChangeActivePlayer(GameObject newPlayerModel)
    {
        // Save data
        myActivePlayer.GetComponent<CharacterStats>().SaveHealthState();
        myActivePlayer.GetComponent<WeaponManager>().SaveAmmoState();
        myActivePlayer.GetComponent<AbilitiesManager>().SaveData();

        DestroyActivePlayer();

        // token control from prev behaviour
        myActivePlayer = newPlayerModel;
        GameCamera.SetFollowTarget(newPlayerModel.transform, playerId);
        Radar.StartRadar(myActivePlayer.transform);
        myActivePlayer.GetComponent<NetworkAgent>().ChangeControlMode(true);
    }
    public void RestoreActivePlayer()
    {
        if(myActivePlayer != null)
        {
            // The exit point is read before myActivePlayer is cleared.
            Vector3 newPosition = myActivePlayer.GetComponent<ComponentFinder>().vehicleExit.position;
            Quaternion newRotation = myActivePlayer.GetComponent<ComponentFinder>().vehicleExit.rotation;

            myActivePlayer.GetComponent<NetworkAgent>().ChangeControlMode(false);
            // Clearing the field first keeps PlayerSpawn's DestroyActivePlayer from destroying
            // this object. It also lets PlayerSpawn create a new character, since that happens
            // only when myActivePlayer is null.
            myActivePlayer = null;
            PlayerSpawn(newPosition, newRotation);

            StartCoroutine(RestorePlayerStatsCor());
        }
    }

    /// <summary>
    /// Three frames after the respawn, loads the state saved by ChangeActivePlayer into the new
    /// character.
    /// </summary>
    private IEnumerator RestorePlayerStatsCor()
    {
        yield return null;
        yield return null;
        yield return null;
        myActivePlayer.GetComponent<CharacterStats>().LoadHealthState();
        myActivePlayer.GetComponent<WeaponManager>().LoadAmmoState();
        myActivePlayer.GetComponent<AbilitiesManager>().LoadData();
    }

    private void DestroyActivePlayer()
    {
        if (myActivePlayer != null)
        {
            // PhotonNetwork.Destroy removes the object on every client.
            PhotonNetwork.Destroy(myActivePlayer);
            myActivePlayer = null;
        }
    }

    #region [Spawning methods]

    public void PlayerSpawn()
    {
        // Vector3.zero tells PlayerSpawn to pick a spawn point itself. The same happens for any
        // caller that passes the zero position.
        PlayerSpawn(Vector3.zero, Quaternion.identity);
    }
    public void PlayerSpawn(Vector3 newSpawnPosition, Quaternion newSpawnRotation)
    {
        // remove previous player
        DestroyActivePlayer();

        // get player character from selection
        playerModelId = PlayerPrefs.GetInt(ArmoryManager.characterPrefsKey, 0);

        // Looked up from the item stats only when no prefab is assigned. The result stays in the
        // field and is reused by later spawns.
        if (playerPrefab == null)
        {
            playerPrefab = ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Character, playerModelId).prefab;
        }

        if (playerPrefab == null)
        {
            Debug.LogError("<Color=Red><b>Missing</b></Color> playerPrefab Reference. Please set it up in GameObject 'Game Manager'", this);
            return;
        }
        else
        {
            if (myActivePlayer == null)
            {
                Vector3 newPos;
                Quaternion newRot;

                // get spawn transform
                if (newSpawnPosition == Vector3.zero)
                {
                    Transform selectedTrans = GetSpawnTransform();
                    newPos = selectedTrans.position;
                    newRot = selectedTrans.rotation;
                }
                else
                {
                    newPos = newSpawnPosition;
                    newRot = newSpawnRotation;
                }


                // Spawned by prefab name and owned by the local player.
                myActivePlayer = PhotonNetwork.Instantiate(playerPrefab.name, newPos, newRot, 0);

                // Disable / enable AI compoennts
                Ai localAi = myActivePlayer.GetComponent<Ai>();
                if (localAi != null)
                {
                    // In the demo the AI drives the character and PlayerController is off.
                    // Elsewhere it is the reverse.
                    localAi.enabled = demo;
                }
                ownerPlayerController = myActivePlayer.GetComponent<PlayerController>();
                if (ownerPlayerController != null)
                {
                    ownerPlayerController.enabled = !demo;
                }

                NetworkAgent networkAgent = myActivePlayer.GetComponent<NetworkAgent>();
                // The prefab must carry a NetworkAgent, which receives the current player and team
                // ids.
                networkAgent.SetCharacter(playerId, teamId);

                // Add character modifythies
                CharacterCustomizer characterCustomizer = myActivePlayer.GetComponent<CharacterCustomizer>();
                if (characterCustomizer != null)
                {
                    characterCustomizer.SetCharacterMods();
                }
            }
        }

        // The menu demo leaves the camera on the menu's own positions.
        if (!demo) GameCamera.SetFollowTarget(myActivePlayer.transform, playerId);
        Radar.StartRadar(myActivePlayer.transform);
        // Every spawn resets the "TeamChanged" preference to 0 and saves the preferences.
        PlayerPrefs.SetInt("TeamChanged", 0);
        PlayerPrefs.Save();
    }

    // spawn functionallity
    public Transform GetSpawnTransform()
    {
        // FindGameObjectsWithTag returns an empty array when nothing has the tag, so Length is the
        // test here, not null.
        if (respawnPositions.Length == 0)
        {
            respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
        }
        if (playerSpawnPosPVE == null)
        {
            playerSpawnPosPVE = GameObject.Find("PlayerSpawnPosPVE");
        }
        if (playerSpawnPosAssault_1 == null)
        {
            playerSpawnPosAssault_1 = GameObject.Find("PlayerSpawnPosAssault1");
        }
        if (playerSpawnPosAssault_2 == null)
        {
            playerSpawnPosAssault_2 = GameObject.Find("PlayerSpawnPosAssault2");
        }

        Transform selectedTrans;


        if (gameMode == GameMode.Deathmatch || ((gameMode == GameMode.TeamDeathmatch) && (respawnPositions.Length > 0)))
        {
            selectedTrans = GetSpawnPositionPVP();
        }
        else if((gameMode == GameMode.CoopAssault || gameMode == GameMode.Defence) && playerSpawnPosAssault_1 != null)
        {
            selectedTrans = playerSpawnPosAssault_1.transform;
        }
        else  if (gameMode == GameMode.TeamAssault && playerSpawnPosAssault_1 != null && playerSpawnPosAssault_2 != null)
        {
            if (TeamId == 0)
            {
                selectedTrans = playerSpawnPosAssault_1.transform;
            }
            else
            {
                selectedTrans = playerSpawnPosAssault_2.transform;
            }
        }
        else
        {
            selectedTrans = playerSpawnPosPVE.transform;
        }

        Debug.Log(gameMode);

        return selectedTrans;
    }

    /// <summary>
    /// Collects the player-type characters on other teams. With no enemies it picks a random
    /// respawn point. Otherwise it keeps the point with the largest distance to any single enemy.
    /// Example: enemy E1 is 10 from A and 30 from B, and E2 is 40 from A and 5 from B. A wins with
    /// 40 over 30.
    /// </summary>
    private Transform GetSpawnPositionPVP()
    {
        Transform selectedTrans = null;

            float distance = 0f;
        enemyTransforms.Clear();

        foreach (SearchableCharacter otherSC in CharacterStats.searhableCharacters)
        {
            if (otherSC.searchableCharacterType == SearchableCharacter.SearchableCharacterType.Player && otherSC.scTeamId != teamId)
            {
                enemyTransforms.Add(otherSC.scTransform);
            }
        }

        if (enemyTransforms.Count == 0)
        {
            // Random.Range with ints excludes the maximum, so any index from 0 to Length-1 can
            // come out.
            selectedTrans = respawnPositions[UnityEngine.Random.Range(0, respawnPositions.Length)].transform;
        }
        else
        {
            for (int i = 0; i < respawnPositions.Length; i++)
            {
                Transform rpTransform = respawnPositions[i].transform;
                for (int j = 0; j < enemyTransforms.Count; j++)
                {
                    float newDist = Vector3.Distance(rpTransform.position, enemyTransforms[j].position);
                    if (newDist > distance)
                    {
                        distance = newDist;
                        selectedTrans = rpTransform;
                    }
                }
            }
        }

        return selectedTrans;
    }
    #endregion

    /// <summary>
    /// Besides caching the spawn markers, this sets the demo flag from the scene name, takes
    /// localGame from the offline flag and fetches the GameManager.
    /// </summary>
    private void FindComponents()
    {
        playerName = PlayerPrefs.GetString("PlayerName");
        sceneName = SceneManager.GetActiveScene().name;

        if(playerName == null || playerName == string.Empty )
        {
            playerName = "Player";
        }
        if(sceneName == "menu")
        {
            demo = true;
        }
        else
        {
            demo = false;
        }

        respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
        playerSpawnPosPVE = GameObject.Find("PlayerSpawnPosPVE");
        playerSpawnPosAssault_1 = GameObject.Find("PlayerSpawnPosAssault1");
        playerSpawnPosAssault_2 = GameObject.Find("PlayerSpawnPosAssault2");

        sceneName = SceneManager.GetActiveScene().name;
        localGame = PhotonNetwork.offlineMode;

        gameManager = ObjectFinder.GetGameManager(); 

        // The static event keeps a reference to this instance. OnDestroy removes it so a destroyed
        // spawner is not called.
        ButtonsListener.PlayerModelChangeEvent += PlayerSpawn;
    }

    #region Network callbacks

    public override void OnDisconnectedFromPhoton()
    {
        if (gameManager != null)
        {
            gameManager.ExitOnDisconnect(localGame, maxPingExceeded);
        }
    }
    private void OnApplicationPause(bool paused)
    {
        // Only an online master disconnects when the application is paused.
        if (paused && PhotonNetwork.isMasterClient && !PhotonNetwork.offlineMode)
        {
            PhotonNetwork.Disconnect();
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void OnDestroy()
    {
        ButtonsListener.PlayerModelChangeEvent -= PlayerSpawn;
    }

    private void OnApplicationQuit()
    {
    }
    /// <summary>
    /// The new master starts PingChecker, which then starts ServerPingChecker because this client
    /// is the master.
    /// </summary>
    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        base.OnMasterClientSwitched(newMasterClient);

        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("I am the new master client. Check my ping");
            if (!pingCheckerRunning)
            {
                StartCoroutine(PingChecker());
            }
        }
    }

    /// <summary>
    /// Hands the master role to the first other player in playerList. Nothing happens when this
    /// client is alone.
    /// </summary>
    public void GiveAwayLC()
    {
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer photonPlayer = PhotonNetwork.playerList[i];
            if(photonPlayer != PhotonNetwork.player)
            {
                PhotonNetwork.SetMasterClient(photonPlayer);
                break;
            }
        }
    }

    /// <summary>
    /// Samples the round-trip time once a second for ten seconds and publishes an average as the
    /// "Ping" player property. Above 200 ms with a manual region saved, it clears that region,
    /// flags the cause and disconnects. Otherwise, on the master, it starts ServerPingChecker.
    /// </summary>
    IEnumerator PingChecker()
    {
        if (PhotonNetwork.offlineMode)
        {
            yield break;
        }

        pingCheckerRunning = true;

        int tickNum = 0;
        float summPing = 0;
        float averagePing = 0;
        float maxAllowedPing = 200f;

        while ( tickNum < 10)
        {
            yield return new WaitForSeconds(1f);
            summPing += PhotonNetwork.networkingPeer.RoundTripTime;
            tickNum ++;
        }

        averagePing = summPing / (tickNum + 1 );

        ExitGames.Client.Photon.Hashtable setPlayerPing = new ExitGames.Client.Photon.Hashtable() { { "Ping", averagePing } };
        PhotonNetwork.player.SetCustomProperties(setPlayerPing);

        // exit if ping higher than maximum and region manual
        if (averagePing > maxAllowedPing)
        {
            string manualRegion = "PUNCloudManualRegion";
            string _regionSet = PlayerPrefs.GetString("PUNCloudManualRegion", string.Empty);
            if (!string.IsNullOrEmpty(_regionSet))
            {
                // The saved region is emptied before the disconnect, so it is empty for the next
                // connection.
                PlayerPrefs.SetString("PUNCloudManualRegion", string.Empty);
                PlayerPrefs.Save();
                maxPingExceeded = true;
                PhotonNetwork.Disconnect();
                pingCheckerRunning = false;
                yield break;
            }
        }

        // check for master client ping - choose new if higher than others
        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(ServerPingChecker());
        }

        pingCheckerRunning = false;

    }

    /// <summary>
    /// Waits 15 seconds (60 / 4), then checks once every 60 seconds. It compares the published
    /// "Ping" of all players, this client included, treating a missing value as 1000. If a
    /// different player has the lowest value, that player becomes master and the loop ends.
    /// Example: master 120, others 80 and 150, so the 80 player takes over.
    /// </summary>
    IEnumerator ServerPingChecker()
    {
        float maxCdTime = 60;
        float cdTime = 0f;

        while (cdTime < maxCdTime / 4)
        {
            yield return null;
            cdTime += Time.deltaTime;
        }

        bool pingChekerRun = true;
        while (pingChekerRun)
        {
            // Search for an alternative with lowest ping
            if (PhotonNetwork.otherPlayers.Length > 0)
            {
                float minPing = 1000;
                PhotonPlayer photonPlayer = null;

                for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
                {
                    PhotonPlayer thisPhotonPlayer = PhotonNetwork.playerList[i];
                    float thisPlayerPing = thisPhotonPlayer.CustomProperties["Ping"] != null ?
                        (float)thisPhotonPlayer.CustomProperties["Ping"] : 1000;

                    // The comparison is strict, so on a tie the earlier player in the list wins.
                    if (thisPlayerPing < minPing)
                    {
                        minPing = thisPlayerPing;
                        photonPlayer = thisPhotonPlayer;
                    }
                }

                // if alternative with lower ping found -> switch
                if (photonPlayer != null && photonPlayer != PhotonNetwork.player)
                {
                    PhotonNetwork.SetMasterClient(photonPlayer);
                    pingChekerRun = false;
                    break;
                }
                // else wait more
            }

            cdTime = 0;
            while (cdTime < maxCdTime)
            {
                yield return null;
                cdTime += Time.deltaTime;
            }
        }
    }

    #endregion


    #region [PUN Callbacks]

    /// <summary>
    /// This callback neither writes nor reads any stream data.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if(stream.isWriting)
        {
            // send data here, or do nothing
        }
        // read data here, or do nothing
    }
    #endregion
}
