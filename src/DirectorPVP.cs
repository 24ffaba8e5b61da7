/*
 * Runs a player-versus-player match: on the master client it spawns bonus dispensers near respawn
 * points in turn, and it ends the game when a player or team reaches the score cap. FindElements
 * builds the respawn list and the cooldown wait that the spawn coroutine uses, so it has to run
 * before DirectorStart. Team scores reach other clients through CustomSerializeView.
 */
using UnityEngine;
using System.Collections;

public class DirectorPVP : Director {
	public GameObject BonusDispencerPrefab;
	public GameObject flashPrefab;
	private GameObject spawnedObject;
	private GameObject[] respawnPositions;
	private int spawnedBonusDispenserCount;
	private int spawnPosCount;
	private int currentSpawnPosNum;
	/// <summary>
	/// This cap is compared with the number of searchable characters tagged -999. That is the id
	/// SpawnBonusDispencer gives each dispenser.
	/// </summary>
	public float maxBonusDispenserCount = 2;
	public float cooldownTime = 2;
	private WaitForSeconds cooldownWait;
	private NetworkAgent na;
	private Vector3 randomPos;
	private Coroutine bonusDispencerCor;
	/// <summary>
	/// This flag is set when the spawn coroutine begins, so DirectorStop only stops a coroutine
	/// that was actually started.
	/// </summary>
	private bool BonusDispenserSpawnCorRunning=false;

	private void OnEnable() {
		// This reads PhotonNetwork.room, so the object must only be enabled while the client is in
		// a room.
		maxGameScore=GetMaxScore();
	}
	public override void DirectorStart() {
		base.DirectorStart();
		bonusDispencerCor = StartCoroutine(BonusDispenserSpawnCor());
	}
	
	public override void DirectorStop() {
		base.DirectorStop();
		if (BonusDispenserSpawnCorRunning) {
			StopCoroutine(bonusDispencerCor);
		}
		BonusDispenserSpawnCorRunning = false;
	}
		
	/// <summary>
	/// The cap scales with room size and is clamped to 5..50. For example, a team game with 8
	/// players gives 32, free-for-all with 2 players gives 4 and is raised to 5, and a team game
	/// with 16 players gives 64 and is cut to 50.
	/// </summary>
	public override int GetMaxScore() {
		if (PlayerSpawner.TeamBasedGameMode) {
			maxGameScore=PhotonNetwork.room.MaxPlayers*4;
		} else {
			maxGameScore=PhotonNetwork.room.MaxPlayers*2;
		}
		maxGameScore=Mathf.Clamp(maxGameScore, 5, 50);
		
		return maxGameScore;
	}
	
    IEnumerator BonusDispenserSpawnCor() {
		BonusDispenserSpawnCorRunning = true;
        while(true){
            // The wait comes before each check, so the first dispenser appears only after
            // cooldownTime. Non-master clients keep looping without spawning, which lets a client
            // that becomes master take over spawning.
            yield return cooldownWait;
			if (!PhotonNetwork.isMasterClient) {continue;}
            spawnedBonusDispenserCount=SearchableCharacter.CountSearchableCharacters(-999, true);
            if (spawnedBonusDispenserCount<maxBonusDispenserCount) {
				// Each axis is randomly -1 or 1, so after normalising the offset is a unit
				// diagonal. For example, (1,0,-1) becomes (0.707,0,-0.707).
				randomPos=new Vector3(Random.Range(0,2)*2-1, 0, Random.Range(0,2)*2-1);
				randomPos.Normalize();
                // Respawn points are used in round-robin order, wrapping back to the first point
                // after the last one.
                SpawnBonusDispencer(respawnPositions[currentSpawnPosNum].transform.position+randomPos);
                currentSpawnPosNum++;
                if (currentSpawnPosNum >= spawnPosCount) {
                    currentSpawnPosNum=0;
                }
            }
        }
    }

    /// <summary>
    /// Free-for-all only. The owner of the view ends the game as soon as the leader's score reaches
    /// the cap, and passes the leader's id as the winner.
    /// </summary>
    public override void UpdateLeaderStats(int leaderTeamId, int leaderTeamScore) {
        if (!photonView.isMine) {return;}
        if (gameOver) { return;}
        if (PlayerSpawner.TeamBasedGameMode) { return; }
        if (leaderTeamScore>=maxGameScore) {
            SendGameOverPRC(true, leaderTeamId);
        }
    }
    
    public override void UpdateTeamScore(int teamId, int score) {
        if (!photonView.isMine) {return;}
        if (gameOver) { return;}
        if (!PlayerSpawner.TeamBasedGameMode) { return; }
        // Team 0 adds to blue and team 1 to red. Red reaching the cap ends the game with winner id
        // 0, and blue reaching it ends the game with winner id 1.
        if (teamId==0) {
            teamBlueScore++;
        } else if (teamId==1) {
            teamRedScore++;
        }
        if (teamRedScore>=maxGameScore) {
            SendGameOverPRC(true, 0);
        } else if (teamBlueScore>=maxGameScore) {
            SendGameOverPRC(true, 1);
        }
    }
	
    public void SpawnBonusDispencer(Vector3 spawnPos) {
        if (!PhotonNetwork.isMasterClient) { return; }
		if (flashPrefab!=null) {
			flashPrefab.Spawn(spawnPos,Quaternion.identity);
		}
        // The scene object is created from the prefab's name, so the prefab has to be loadable by
        // that name on every client.
        spawnedObject = PhotonNetwork.InstantiateSceneObject(BonusDispencerPrefab.name, spawnPos, Quaternion.identity, 0, null);

        na=spawnedObject.GetComponent<NetworkAgent>();
        if (na!=null) {
            // The -999 ids mark the dispenser so that the spawn coroutine's count includes it.
            na.SetCharacter(-999, -999, 0);
        }
    }

    protected override void FindElements() {
        base.FindElements();
        // Each respawn point is turned to face PlayerSpawnPosPVE. The y component is zeroed so the
        // rotation stays level.
        respawnPositions=GameObject.FindGameObjectsWithTag("Respawn");
        spawnPosCount=respawnPositions.Length;
        if (respawnPositions!=null) {
            Vector3 teamBposition = (GameObject.Find("PlayerSpawnPosPVE").transform.position);
            for (int i=0; i<spawnPosCount; i++) {
                Vector3 lookPos = teamBposition-respawnPositions[i].transform.position;
                lookPos.y = 0;
                Quaternion rotation = Quaternion.LookRotation(lookPos);
                respawnPositions[i].transform.rotation = rotation;
            }
        }
        // The wait object is built once here, so changing cooldownTime after this point has no
        // effect.
        cooldownWait=new WaitForSeconds(cooldownTime);
    }

    protected override void CustomSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        base.CustomSerializeView(stream, info);
        if (stream.isWriting) {
            // Reading uses the same order as writing (red, then blue). Both sides must change
            // together.
            stream.SendNext(teamRedScore);
            stream.SendNext(teamBlueScore);
        } else {
            teamRedScore = (int)stream.ReceiveNext();
            teamBlueScore = (int)stream.ReceiveNext();
        }
    }

	/// <summary>
	/// Clearing the flag keeps a later DirectorStop from stopping a coroutine that is already gone.
	/// </summary>
	private void OnDisable() {
		StopAllCoroutines();
		BonusDispenserSpawnCorRunning=false;
	}
}
