/*
 * Runs a wave-based survival mission. PrepareWave sets the enemy tier and the count, power and
 * total-power limits for a wave, replaces the spawner effects, and starts PauseCoroutine.
 * PauseCoroutine announces the wave and then starts WaveCoroutine. Every 0.5 s that coroutine
 * spawns enemies under the limits until the planned power has been spawned. It then waits until no
 * enemy power remains, increments waveNum and calls PrepareWave again. Only the master client
 * spawns. powerSpawnedInWave and waveNum are synced so other clients follow progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DirectorSurvive : Director {
	public GameObject spawnEffect;
	[SerializeField]
	private int startEnemyTier = 1;
	[SerializeField]
	private int startEnemyCount;
	[SerializeField]
	private int bossWaveEvery = 5;

	/// <summary>
	/// This is a float because CustomSerializeView sends it and casts it back as a float.
	/// </summary>
	[SerializeField]
	private float powerSpawnedInWave = 0;
	public GameObject[] actorPrefabs;
	public GameObject[] actorPrefabsTier1;
	public GameObject[] actorPrefabsTier2;
	public GameObject[] actorPrefabsTier3;
	public GameObject[] actorPrefabsTier4;
	public GameObject[] actorPrefabsTier5;
	private List<Transform> waveSpawnPositionsList = new List<Transform>();
	private List<GameObject> waveEnemyPrefabsList = new List<GameObject>();
	[SerializeField]
	private int plannedWaveSpawnedPower = 0;
	[SerializeField]
	private int currentEnemyPower = 0;
	[SerializeField]
	private int maxEnemyPower = 0;
	[SerializeField]
	private int currentEnemyCount = 0;
	[SerializeField]
	private int maxEnemyCount = 0;
	[SerializeField]
	private int spawnPosCount = 1;
	[SerializeField]
	private int currentEnemyTier = 1;
    private GameObject[] respawnPositions;
    private GameObject[] spawnEffects;
	private GameObject enemyPrefab;
	private Coroutine waveCoroutine;
	private Coroutine pauseCoroutine;
	private Transform spawnPos;
	private WaitForSeconds directorTickTime=new WaitForSeconds(0.5f);
	private int currentSpawnPosNum=0;
	
	/// <summary>
	/// FindElements runs in Awake because it collects the spawn positions and reads the mission
	/// settings that PrepareWave needs.
	/// </summary>
	private void Awake() {
		FindElements();
	}
	
	public override void DirectorStart() {
		base.DirectorStart();
		Debug.Log("Start director. Current waveNum: "+waveNum+
				"  PowerSpawnedInWave: "+powerSpawnedInWave);
		// A waveNum of 0 means a fresh start at wave 1. A nonzero synced value resumes that wave.
		waveNum=(waveNum==0)?1:waveNum;
		PrepareWave(waveNum);
	}
	
	IEnumerator WaveCoroutine() {
		// On non-master clients SpawnEnemy returns early, so this loop ends only when the synced
		// powerSpawnedInWave reaches the planned power.
		while (powerSpawnedInWave<plannedWaveSpawnedPower) {
			currentEnemyCount=SearchableCharacter.CountSearchableCharacters(-777, false);
			currentEnemyPower=SearchableCharacter.CountSearchableCharactersPower(-777, false);
			if (currentEnemyPower<maxEnemyPower&&currentEnemyCount<maxEnemyCount){
				SpawnEnemy();
			}
			yield return directorTickTime;
		}
		// The next wave waits until every tagged enemy's power is gone.
		while (SearchableCharacter.CountSearchableCharactersPower(-777, false)>0){yield return directorTickTime;}
		waveNum++;
		powerSpawnedInWave=0;
		PrepareWave(waveNum);
		yield break;
	}
	
	private void SpawnEnemy(){
		if (!PhotonNetwork.isMasterClient) {return;}
		// Index i picks spawn position i, prefab i and damage type i together. These lists
		// therefore need at least spawnPosCount entries, and spawnPosCount is 1 or 2 here.
		currentSpawnPosNum=(currentSpawnPosNum<spawnPosCount)?currentSpawnPosNum:0;
		spawnPos=waveSpawnPositionsList[currentSpawnPosNum];
        enemyPrefab=waveEnemyPrefabsList[currentSpawnPosNum];
        waveDamageTypeId=damageTypeList[currentSpawnPosNum];
        spawnedEnemy = PhotonNetwork.InstantiateSceneObject(enemyPrefab.name, spawnPos.position, spawnPos.rotation, 0, null);

        networkAgent=spawnedEnemy.GetComponent<NetworkAgent>();
        if (networkAgent!=null) {
            networkAgent.SetCharacter(-777, -777, waveDamageTypeId);
        }
		// Progress is measured in enemy power, not in enemy count.
		powerSpawnedInWave+=spawnedEnemy.GetComponent<CharacterStats>().power;
		currentSpawnPosNum++;
	}
	
	private void PrepareWave(int newWaveNum) {
		//prepare settings for wave - maxEnemyCount, maxEnemyPower, plannedWaveSpawnedPower, actorPrefabs (by tier)
		//and settings for Director depending of wave and mission in which Director operates
		if (waveNum%bossWaveEvery==0) {
			bossWave = true;
			currentEnemyTier=5;
			maxEnemyCount= 15;
			maxEnemyPower = ((int)Mathf.Ceil(newWaveNum/5f)+startEnemyTier-1)*15;
			maxEnemyPower=Mathf.Clamp(maxEnemyPower, 10, 60);
			plannedWaveSpawnedPower=maxEnemyPower;
			spawnPosCount = 1;
		} else {
			bossWave = false;
			// Normal wave example with startEnemyTier 1, startEnemyCount 3 and wave 7. Tier is
			// ceil(1.4)=2. Count is 3+ceil(3.5)-1=6. Power is 6*2=12. Positions are 2. The planned
			// total is round(12*(1.2+(7-2)/20))=round(17.4)=17.
			currentEnemyTier=startEnemyTier-1+(int)Mathf.Ceil(newWaveNum/5f);
			currentEnemyTier=Mathf.Clamp(currentEnemyTier, 1, 4);
			maxEnemyCount = startEnemyCount+(int)Mathf.Ceil(waveNum/2f)-1;
			maxEnemyCount=Mathf.Clamp(maxEnemyCount, 0, 15);
			maxEnemyPower = maxEnemyCount * Mathf.Max(1, currentEnemyTier);
			spawnPosCount = currentEnemyTier;
			spawnPosCount=Mathf.Clamp(spawnPosCount, 1, 2);
			plannedWaveSpawnedPower = (int)Mathf.Round(maxEnemyPower*(1.2f+(waveNum-2f*Mathf.Floor(waveNum/5f))/20f));
			plannedWaveSpawnedPower=Mathf.Clamp(plannedWaveSpawnedPower, 1, 140);
		}
		// Prefab i is later paired with spawn position i, so reordering both lists changes which
		// enemy comes from which point.
		waveEnemyPrefabsList.Clear();
		actorPrefabs=GetActorsArray(currentEnemyTier);
		for (int i=0; i<actorPrefabs.Length; i++) {
			waveEnemyPrefabsList.Add(actorPrefabs[i]);
		}
		this.ShuffleList(waveEnemyPrefabsList);
		this.ShuffleList(waveSpawnPositionsList);
		currentSpawnPosNum=0;
        // Spawner effects left from the previous wave are removed before one effect is placed at
        // each active spawn position.
        spawnEffects = GameObject.FindGameObjectsWithTag("Spawner");
        if (spawnEffects.Length != 0) {
             foreach (var spawnEffect in spawnEffects) {
				 Destroy(spawnEffect);
			 }
		}
        for (int i=0; i<spawnPosCount; i++) {
			spawnEffect.Spawn(waveSpawnPositionsList[i].position, Quaternion.identity);
		}
        pauseCoroutine=StartCoroutine(PauseCoroutine());
	}
	
		IEnumerator PauseCoroutine() {
			float waitTime;
			// A wave with nothing spawned yet is announced and gets a 3 s pause. A wave resumed
			// partway through starts spawning at once.
			if (powerSpawnedInWave==0) {
				SendNewWaveRPC(waveNum, maxWaveNum, bossWave);
				waitTime=3f;
			} else {
				waitTime=0;
			}
            yield return new WaitForSeconds(waitTime);
            waveCoroutine=StartCoroutine(WaveCoroutine());
		}
		
	public override void SetLevelRating(bool _win) {
		// Rating is 0 up to maxWaveNum, then goes up by one per five extra waves. For example,
		// maxWaveNum 10 and waveNum 17 give 1+floor(7/5)=2.
		levelRating=(waveNum<=maxWaveNum)?0:1+(int)(Mathf.Floor((waveNum-maxWaveNum)/5f));
		base.SetLevelRating(_win);
	}
    
    private GameObject[] GetActorsArray(int tier) {
        switch (tier) {
			case 1:
				return actorPrefabsTier1;
			case 2:
				return actorPrefabsTier2;
			case 3:
				return actorPrefabsTier3;
			case 4:
				return actorPrefabsTier4;
			case 5:
				return actorPrefabsTier5;
			// Any tier outside 1..5 falls back to the tier-1 prefabs.
			default:
				return actorPrefabsTier1;
        }
    }

    /// <summary>
    /// Each respawn point is turned toward PlayerSpawnPosPVE and added to the wave spawn list that
    /// PrepareWave reorders.
    /// </summary>
    protected override void FindElements() {
        base.FindElements();
        respawnPositions=GameObject.FindGameObjectsWithTag("Respawn");
        if (respawnPositions!=null) {
            Vector3 teamBposition = (GameObject.Find("PlayerSpawnPosPVE").transform.position);
            for (int i=0; i<respawnPositions.Length; i++) {
				Vector3 lookPos = teamBposition-respawnPositions[i].transform.position;
                lookPos.y = 0;
                Quaternion rotation = Quaternion.LookRotation(lookPos);
                respawnPositions[i].transform.rotation = rotation;
                waveSpawnPositionsList.Add(respawnPositions[i].transform);
            }
        }
		GetSceneSettings();
    }

    private void GetSceneSettings() {
		startEnemyCount=missionData.startEnemyCount;
		startEnemyTier=missionData.startEnemyTier;
		maxWaveNum=missionData.maxWaveNum;
		bossWaveEvery=missionData.bossWaveEvery;
    }


    protected override void CustomSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        base.CustomSerializeView(stream, info);
        if (stream.isWriting) {
            // The order here must match the read order and the casts below (float, then int).
            stream.SendNext(powerSpawnedInWave);
            stream.SendNext(waveNum);
        } else {
            powerSpawnedInWave = (float)stream.ReceiveNext();
            waveNum = (int)stream.ReceiveNext();
        }
    }

	/// <summary>
	/// Both coroutine handles are stopped, and then any other coroutine running on this component
	/// is stopped as well.
	/// </summary>
	private void OnDisable() {
		if (waveCoroutine!=null) {
			StopCoroutine(waveCoroutine);
		}
		if (pauseCoroutine!=null) {
			StopCoroutine(pauseCoroutine);
		}
		StopAllCoroutines();
	}
}
