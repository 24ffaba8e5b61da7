/*
 * Runs the base game-mode logic shared over Photon, which the Assault, Defence and Demo directors
 * build on. The master client calls DirectorStart in Start and holds localControl; when the master
 * changes, the new master resumes either the restart countdown or the director, and the old one
 * stops. Waves and game over are sent as RPCs to all clients through the server, and each client
 * then updates music, notifications and the game manager itself. OnPhotonSerializeView streams
 * subclass data first, then gameOver and the remaining restart time, so a new master inherits
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using Photon;

public class Director : PunBehaviour, IPunObservable
{
	#region variables

	[SerializeField]
	protected MissionData missionData;

	[SerializeField]
	protected int waveNum;

    [SerializeField]
    protected int maxWaveNum;

    [SerializeField]
    protected bool bossWave;

    //SERVER CONTROLLED VARIABLES ON SERVER
    [SerializeField]
    protected bool gameOver;

    [SerializeField]
    protected int maxGameScore;

	[SerializeField]
	protected int teamRedScore;

	public int TeamRedScore
	{
		get
		{
			return teamRedScore;
		}
	}

	[SerializeField]
	protected int teamBlueScore;

	public int TeamBlueScore
	{
		get
		{
			return teamBlueScore;
		}
	}

	public bool GameOver
	{
		get{ 
			return gameOver;
		}
	}

    [SerializeField]
    protected int levelRating;

    /// <summary>
    /// True while this client is the master running the director; OnMasterClientSwitched compares
    /// it with the current role to detect a change.
    /// </summary>
    [SerializeField]
    protected bool localControl;

	public int restartCooldown = 10;

	private Coroutine restartTimerCoroutine;

	/// <summary>
	/// RestartTimerStart treats 100 as "no countdown yet" and uses restartCooldown instead. Any
	/// other value is a streamed remainder: if the old master left with 4 seconds to go, the new
	/// master restarts the countdown from 4.
	/// </summary>
	[SerializeField]
	protected int timeUntillRestart = 100;

    protected NetworkAgent networkAgent;

    protected GameObject spawnedEnemy;

    protected int waveDamageTypeId;

    protected List<int> damageTypeList = new List<int>();

    /// <summary>
    /// Set by every DisplayNewWaweRPC, so the master skips a wave number it has already announced.
    /// </summary>
    private int lastRecievedWaveNum;
	#endregion

	#region Place

	private void Awake()
    {
		FindElements();
		
	}

	private void Start()
    {
        // Only the master drives the director; other clients get waves, game over and timers
        // through RPCs and the stream.
        if (PhotonNetwork.isMasterClient)
        {
            DirectorStart();
			localControl = true;
		}

	}

	#endregion

	#region Methods

    public virtual int GetMaxScore()
    {
        return 0;
    }

    public virtual void DirectorStart()
	{

	}

	public virtual void DirectorStop()
	{

	}


	public virtual void UpdateLeaderStats(int leaderTeamId, int leaderTeamScore)
	{

    }

	public virtual void UpdateTeamScore(int teamId, int score)
	{
		
	}


	public virtual int GetTeamScore(int teamId)
	{
		return 0;
	}

	public virtual int GetMaxGameTime()
	{		
		return 0;
	}


	public void SendNewWaveRPC(int newWaveNum, int newMaxWaveNum, bool bossWave)
    {
		if (PhotonNetwork.isMasterClient)
        {
			// Stops a repeat announcement of the same wave, for example when a new master resumes
			// the wave loop.
			if(newWaveNum == lastRecievedWaveNum)
            {
				return;
			}
			// AllViaServer also sends the call back to the master, so every client, the master
			// included, runs the display code in the same order.
			photonView.RPC("DisplayNewWaweRPC", PhotonTargets.AllViaServer, newWaveNum, newMaxWaveNum, bossWave);
			// The room leaves the public listing after wave 5, matching NewPlayersCanSpawn.
			PhotonNetwork.room.IsVisible = newWaveNum <= 5;
		}
	}

    [PunRPC]
    public void DisplayNewWaweRPC(int _waveNum, int _maxWaveNum, bool _bossWave)
    {
		lastRecievedWaveNum = _waveNum;

		// The master already holds these values in its fields; other clients copy them from the
		// RPC.
		if (!PhotonNetwork.isMasterClient)
        {
			waveNum = _waveNum;
			maxWaveNum = _maxWaveNum;
			bossWave = _bossWave;
		}

		// With maxWaveNum 10 and wave 3 the text is "3/10"; with maxWaveNum 0, or at wave 12 past
		// a maximum of 10, it is just the wave number.
		string waveString = (maxWaveNum == 0 || maxWaveNum < waveNum) ? waveNum.ToString() : waveNum + "/" + maxWaveNum;
		if (bossWave)
		{
			MusicManager.SwitchMusicMode(true);
			NotificationsManager.ShowNotification(NotificationsManager.NotificationType.WaveBoss, waveString);
		}
		else
        {
			MusicManager.SwitchMusicMode(false);
			NotificationsManager.ShowNotification(NotificationsManager.NotificationType.Wave, waveString);
		}

        ObjectFinder.GetGameManager().NewWaweHandler(_waveNum, _maxWaveNum, _bossWave);

        //Clear the battlefield
        ObjectPool.DestroyAllPooled();
    }



    public void SendGameOverPRC(bool isWinner, int teamId)
    {
        // gameOver is set on the master after sending and streamed to the others, so later calls
        // on any client return here.
        if (gameOver)
        {
            return;
        }

        Debug.Log("SendGameOverPRC ");
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("Master client is sending Game over RPC. Winner status: " + isWinner + " and winner/looser is: " + teamId);
            photonView.RPC("GameOverRPC", PhotonTargets.AllViaServer, isWinner, teamId);

			gameOver = true;

            // The restart countdown only runs in online play.
            if (!PhotonNetwork.offlineMode)
            { 
				RestartTimerStart();
			}
        }
    }

    [PunRPC]
    public void GameOverRPC(bool isWinner, int teamId)
    {
        Debug.Log("Recieved Game Over RPC: Winner status: " + isWinner + " and winner/looser is: " + teamId);
        // teamId names the team that isWinner describes, and other teams take the opposite. For
        // example, isWinner false for team 1 means a local player on team 0 has won.
        bool win = (teamId == PlayerSpawner.TeamId) ? isWinner : !isWinner;

		MusicManager.SwitchMusicMode(false);

		SetLevelRating(win);

		if (!PhotonNetwork.offlineMode)
        {
			ObjectFinder.GetUIGameTimers().StartRestartCooldown(restartCooldown);
		}

        ObjectFinder.GetGameManager().GameOver(win);
    }

	public virtual void SetLevelRating(bool _win)
	{
		// Ratings are kept only offline. Under the key "m" plus the mission id, the stored value
		// is only ever raised, never lowered.
		if (!PhotonNetwork.offlineMode)
			return;
			
		string prefName = "m"+MissionDataContainer.GetMissionData().id;
		int tempPrefLevelRating = PlayerPrefs.GetInt(prefName, 0);
		if (levelRating > tempPrefLevelRating)
		{
			Debug.Log("SAVING! Mission id: "+MissionDataContainer.GetMissionData().id+", Current mission rating "+tempPrefLevelRating+", new levelRating "+levelRating);
			PlayerPrefs.SetInt(prefName, levelRating);
			PlayerPrefs.Save();
		}

	}


    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        base.OnMasterClientSwitched(newMasterClient);

		// Only directors whose photonView belongs to the scene react to a master change.
		if (!photonView.isSceneView)
        {
			return;
		}

		// If the role did not change, there is nothing to start or stop.
		if (localControl == PhotonNetwork.isMasterClient)
        {
			return;
		}

		localControl = PhotonNetwork.isMasterClient;

		// The newly promoted master continues where the old one left off, using the gameOver flag
		// received through the stream.
		if (PhotonNetwork.isMasterClient)
        {
			//Previously we had a master client that was not me
			if (GameOver)
            {
				RestartTimerStart();
			}
			else
            {
				DirectorStart();
			}
		}
        else
        {
			// A client that is no longer master stops its director work.
			DirectorStop();
		}
   }



	#endregion

	#region Coroutines

	protected void RestartTimerStart()
    {
		// Stopping the earlier countdown keeps only one restart timer running.
		if(restartTimerCoroutine != null)
        {
			StopCoroutine(restartTimerCoroutine);
		}

		if(timeUntillRestart == 100)
        {
			restartTimerCoroutine = StartCoroutine(RestartTimerCoroutine(restartCooldown));
		}
        else
        {
			restartTimerCoroutine = StartCoroutine(RestartTimerCoroutine(timeUntillRestart));
		}
	}

	IEnumerator RestartTimerCoroutine(int timeBeforeRestart)
    {
        Debug.Log("RestartTimerCoroutine started. Cooldown time: " + timeBeforeRestart);
        float restartCoolDownTime = timeBeforeRestart;
		timeUntillRestart = timeBeforeRestart;
		// Counts down each frame and truncates the remainder into timeUntillRestart for streaming;
		// 10 seconds with 3.4 elapsed gives 6.
		while (restartCoolDownTime > 0)
        {
            restartCoolDownTime -= Time.deltaTime;
			timeUntillRestart = (int)(restartCoolDownTime);
			yield return null;
        }

        // Only the master restarts the game once the countdown ends.
        if (PhotonNetwork.isMasterClient) {
			ObjectFinder.GetPlayerSpawner().RestartGame();
		}
    }


    /// <summary>
    /// Waits a frame, then collects the non-player characters of the given team whose player id is
    /// negative. Working from the end of the list, it kills one per frame with 10000 ballistic
    /// damage, so the removals spread over several frames.
    /// </summary>
    protected IEnumerator DestroyAllActorsCor(int destroyedBaseTeamId)
    {
        yield return null;
        List<SearchableCharacter> searchableCharactersAll = CharacterStats.searhableCharacters;
        List<CharacterStats> csToDestroy = new List<CharacterStats>();
        SearchableCharacter sc = null;
        int scCount = searchableCharactersAll.Count;

        //Find all enemy AIs
        for (int a = 0; a < scCount; a++)
        {
            sc = searchableCharactersAll[a];
            if (sc.scTeamId == destroyedBaseTeamId && !sc.scIsPlayer)
            {
                // Any negative player id qualifies, -777 among them.
                if (sc.scPlayerId == -777 || sc.scPlayerId < 0)
                {
                    csToDestroy.Add(sc.csCharacterStats);
                }
            }
        }

        CharacterStats cs = null;

        while (csToDestroy.Count > 0)
        {
            int indexToRemove = csToDestroy.Count - 1;
            cs = csToDestroy[indexToRemove];
            // Entries that no longer exist are dropped without damage so the loop still finishes.
            if (cs == null)
            {
                csToDestroy.Remove(cs);
            }
            else
            {
                cs.TakeDamage(Bullet.DamageType.Ballistic, 10000, 1, cs.transform.position, Vector3.zero, 10000, 0, -777);
                csToDestroy.Remove(cs);
            }
            yield return null;
        }
    }

    #endregion
    /// <summary>
    /// Uses the same wave limit of 5 that hides the room in SendNewWaveRPC.
    /// </summary>
    public bool NewPlayersCanSpawn()
    {
        return waveNum <= 5;
            
    }

    /// <summary>
    /// Shuffles in place. Random.Range with ints excludes its maximum, so each slot i swaps with a
    /// random slot from i to the last.
    /// </summary>
    protected void ShuffleList<T>(IList<T> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            T temp = list[i];
            int randomIndex = Random.Range(i, list.Count);
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }


    #region ServerControlledVatiables

    /// <summary>
    /// Called from Awake; subclasses call this first and then look up their own scene objects.
    /// Defence shuffles the three damage types and picks them per spawn slot.
    /// </summary>
    protected virtual void FindElements()
    {
		missionData = MissionDataContainer.GetMissionData();

        damageTypeList.Add((int)Bullet.DamageType.Ballistic);
        damageTypeList.Add((int)Bullet.DamageType.Fire);
        damageTypeList.Add((int)Bullet.DamageType.Frost);
	}


    protected virtual void CustomSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

    }

    /// <summary>
    /// Subclass data is written before gameOver and the restart time, and reads must follow the
    /// same order and types.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
		CustomSerializeView(stream, info);

		if (stream.isWriting)
		{
			stream.SendNext(gameOver);
			stream.SendNext(timeUntillRestart);
		}
		else
		{
			gameOver = (bool)stream.ReceiveNext();
			timeUntillRestart = (int)stream.ReceiveNext();
		}
	}

    #endregion
}
