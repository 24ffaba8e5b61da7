/*
 * Runs wave defence. When enabled, the master spawns the ally base with player id -555 on team 0,
 * and DirectorStart starts the wave loop. Each loop computes the wave's tier, count and power caps
 * and its planned total power. It announces a fresh wave, spawns an enemy every half second while
 * both caps have room until the planned power is reached, then waits until no enemy power remains
 * before moving on. Once waveNum passes finalWave, PrepareWave sends a win; powerSpawnedInWave and
 * waveNum are streamed so a new master can resume mid-wave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Photon;

public class DirectorDefence : Director
{
    #region variables

    public GameObject  basePrefab;
    public GameObject spawnEffect;

    /// <summary>
    /// Total power spawned so far in the current wave; a nonzero value on resume means the wave is
    /// already under way.
    /// </summary>
    [SerializeField]
    private float powerSpawnedInWave;

    /// <summary>
    /// Overwritten from mission data in GetSceneSettings; PrepareWave makes every wave whose number
    /// divides evenly by it a boss wave.
    /// </summary>
    [SerializeField]
    private int bossWaveEvery = 5;

    [SerializeField]
    private int spawnPosCount = 1;

    [SerializeField]
    private int startEnemyCount;

    [SerializeField]
    private int startEnemyPower;

    [SerializeField]
    private int startEnemyTier = 1;

    [SerializeField]
    private int currentEnemyTier = 1;

    /// <summary>
    /// Replaced on each PrepareWave by the array for the wave's tier.
    /// </summary>
    public GameObject[] actorPrefabs;
    public GameObject[] actorPrefabsTier1;
    public GameObject[] actorPrefabsTier2;
    public GameObject[] actorPrefabsTier3;
    public GameObject[] actorPrefabsTier4;
    public GameObject[] actorPrefabsTier5;

    /// <summary>
    /// Set to maxWaveNum by GetSceneSettings; the wave loop ends and the win is sent once waveNum
    /// passes it.
    /// </summary>
    [SerializeField]
    private int finalWave = 1;

    /// <summary>
    /// Power this wave must spawn before the director stops spawning and waits for the field to
    /// clear.
    /// </summary>
    [SerializeField]
    private int plannedWaveSpawnedPower;

    [SerializeField]
    private int currentEnemyPower;

    [SerializeField]
    private int maxEnemyPower;

    [SerializeField]
    private int currentEnemyCount;

    [SerializeField]
    private int maxEnemyCount;

    /// <summary>
    /// Guards against starting a second wave loop; cleared by DirectorStop and OnDisable.
    /// </summary>
    [SerializeField]
    private bool waveCorRunning;

    private GameObject[] respawnPositions;
    private GameObject[] spawnEffects;

    private GameObject basePositionAlly;

    /// <summary>
    /// Only Respawn points farther than 35 units from the ally base, collected in FindElements.
    /// </summary>
    private List<Transform> waveSpawnPositionsList = new List<Transform>();
    private List<GameObject> waveEnemyPrefabsList = new List<GameObject>();

    private GameObject enemyPrefab;

    private Coroutine waveCoroutine;
    private Coroutine pauseCoroutine;

    private WaitForSeconds directorTickTime = new WaitForSeconds(0.5f);

    private Transform spawnPos;
    private int currentSpawnPosNum;
    #endregion

    #region Place

    private void Awake()
    {
        FindElements();
    }

    private void OnEnable()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Relies on basePositionAlly, which Awake has already found through FindElements.
            GameObject go = PhotonNetwork.InstantiateSceneObject(basePrefab.name, basePositionAlly.transform.position, basePositionAlly.transform.rotation, 0, null);
            NetworkAgent nAgent = go.GetComponent<NetworkAgent>();
            nAgent.SetCharacter(-555, 0, (int)Bullet.DamageType.Ballistic);
        }
        SubsribeEvents();
    }

    public override void DirectorStart()
    {
        base.DirectorStart();

        Debug.Log("Start director. Current waveNum: " + waveNum + "  PowerSpawnedInWave: " + powerSpawnedInWave);
        // A resumed game keeps its streamed wave number; a fresh one starts at wave 1.
        waveNum = waveNum != 0 ? waveNum : 1;

        if (!waveCorRunning)
        {
            waveCoroutine = StartCoroutine(WaveCoroutine());
        }
    }

    public override void DirectorStop()
    {
        base.DirectorStop();

        if (waveCorRunning)
        {
            StopCoroutine(waveCoroutine);
            waveCorRunning = false;
        }
    }

    #endregion

    #region Methods

    public override int GetMaxScore()
    {
        return 0;
    }

    private IEnumerator WaveCoroutine()
    {
        waveCorRunning = true;

        yield return new WaitForSeconds(1f);

        while (true)
        {

            PrepareWave(waveNum);
            // Past the final wave, PrepareWave has already sent the win, so the loop simply ends.
            if (waveNum > finalWave)
            {
                break;
            }

            float waitTime;
            // Zero means a fresh wave, which is announced with a 3 second pause. A nonzero value
            // means a new master is resuming a wave in progress, so it is not announced again and
            // waits only 1 second.
            if (powerSpawnedInWave == 0)
            {
                Debug.Log("START NEW WAVE: " + waveNum);
                SendNewWaveRPC(waveNum, finalWave, bossWave);
                waitTime = 3;
            }
            else
            {
                waitTime = 1;
            }

            yield return new WaitForSeconds(waitTime);

            while (powerSpawnedInWave < plannedWaveSpawnedPower)
            {
                yield return directorTickTime;

                // Counts use the same -777 id that SpawnEnemy gives every wave enemy.
                currentEnemyCount = SearchableCharacter.CountSearchableCharacters(-777, false);
                currentEnemyPower = SearchableCharacter.CountSearchableCharactersPower(-777, false);

                // Spawns only while both the live count and the live power are under their caps;
                // the loop ends once spawned power reaches the plan, even if enemies are still
                // alive.
                if (currentEnemyPower < maxEnemyPower && currentEnemyCount < maxEnemyCount)
                {
                    SpawnEnemy();
                }
            }

            // The next wave starts only after all enemy power on the field is gone.
            while (SearchableCharacter.CountSearchableCharactersPower(-777, false) > 0)
            {
                yield return directorTickTime;
            }

            powerSpawnedInWave = 0;
            waveNum++;
            yield return null;
        }
    }

    private void PrepareWave(int newWaveNum)
    {
        //Win if all waves survided
        if (newWaveNum > finalWave)
        {
            SendGameOverPRC(true, PlayerSpawner.TeamId);
            return;
        }

        // Boss example: startEnemyTier 1 at wave 10 gives (2 + 0) * 15 = 30 power, clamped to the
        // range 10 to 60, with up to 15 enemies from tier 5 and one spawn point.
        if (waveNum % bossWaveEvery == 0)
        {
            bossWave = true;
            currentEnemyTier = 5;
            maxEnemyCount = 15;
            maxEnemyPower = (Mathf.CeilToInt(newWaveNum / 5f) + startEnemyTier - 1) * 15;
            maxEnemyPower = Mathf.Clamp(maxEnemyPower, 10, 60);
            plannedWaveSpawnedPower = maxEnemyPower;
            spawnPosCount = 1;
        }
        else
        {
            bossWave = false;
            // Tier example: startEnemyTier 1 at wave 7 gives 0 + ceil(1.4) = 2. Clamping to 1–4
            // leaves tier 5 for boss waves only.
            currentEnemyTier = (startEnemyTier - 1) + Mathf.CeilToInt(newWaveNum / 5f);
            currentEnemyTier = Mathf.Clamp(currentEnemyTier, 1, 4);

            // Count example: startEnemyCount 3 at wave 7 gives 9, and it never goes above 15.
            maxEnemyCount = startEnemyCount + waveNum - 1;
            maxEnemyCount = Mathf.Clamp(maxEnemyCount, 0, 15);

            // The power cap is the count times the tier, e.g. 9 * 2 = 18.
            maxEnemyPower = maxEnemyCount * Mathf.Max(1, currentEnemyTier);

            // Tier 1 uses one spawn point, and any higher tier uses two.
            spawnPosCount = currentEnemyTier;
            spawnPosCount = Mathf.Clamp(spawnPosCount, 1, 2);

            // newWaveNum / 10 is integer division: 0 for waves 1–9 and 1 for 10–19. With
            // startEnemyPower 5, wave 7 at tier 2 plans 5 * 2 * 1 = 10, and wave 12 at tier 3
            // plans 5 * 3 * 2 = 30; the result is clamped to 1–140.
            plannedWaveSpawnedPower = Mathf.RoundToInt(startEnemyPower * currentEnemyTier * (1 + newWaveNum / 10));
            plannedWaveSpawnedPower = Mathf.Clamp(plannedWaveSpawnedPower, 1, 140);
        }

        //Prepare prefab list for this wave
        waveEnemyPrefabsList.Clear();
        actorPrefabs = GetActorsArray(currentEnemyTier);
        for (int i = 0; i < actorPrefabs.Length; i++)
        {
            waveEnemyPrefabsList.Add(actorPrefabs[i]);
        }

        //Shuffle for better randomized wave
        ShuffleList(waveEnemyPrefabsList);
        // After shuffling, the first spawnPosCount entries are the wave's active points, so the
        // active points change from wave to wave.
        ShuffleList(waveSpawnPositionsList);
        // Damage types are taken by spawn slot, so each slot's enemies share one randomly chosen
        // type.
        ShuffleList(damageTypeList);

        //Clear spawn positions
        currentSpawnPosNum = 0;

        // Removes the previous wave's spawn markers before new ones are placed.
        spawnEffects = GameObject.FindGameObjectsWithTag("Spawner");
        if (spawnEffects.Length != 0)
        {
            foreach (GameObject obj in spawnEffects)
            {
                Destroy(obj);
            }
        }

        //Spawn pointers
        for (int i = 0; i < spawnPosCount; i++)
        {
            // Places markers at the active points; this needs at least spawnPosCount positions in
            // the list.
            spawnEffect.Spawn(waveSpawnPositionsList[i].position, Quaternion.identity);
        }
    }

    private void SpawnEnemy()
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        //Shuffle position if all positions are used
        currentSpawnPosNum = (currentSpawnPosNum < spawnPosCount) ? currentSpawnPosNum : 0;

        //Get spawn position and enemy prefab
        spawnPos = waveSpawnPositionsList[currentSpawnPosNum];
        // Position, prefab and damage type share one slot index, which cycles 0, 1, 0, 1 when two
        // points are active.
        enemyPrefab = waveEnemyPrefabsList[currentSpawnPosNum];
        waveDamageTypeId = damageTypeList[currentSpawnPosNum];

        //Spawn new enemy
        spawnedEnemy = PhotonNetwork.InstantiateSceneObject(enemyPrefab.name, spawnPos.position, spawnPos.rotation, 0, null);
        networkAgent = spawnedEnemy.GetComponent<NetworkAgent>();
        if (networkAgent != null)
        {
            // Wave enemies get player and team id -777, the id the wave loop counts.
            spawnedEnemy.GetComponent<NetworkAgent>().SetCharacter(-777, -777, waveDamageTypeId);

        }

        // Adds the enemy's power to the wave total, which the spawning loop compares with
        // plannedWaveSpawnedPower.
        powerSpawnedInWave += spawnedEnemy.GetComponent<CharacterStats>().power;
        currentSpawnPosNum++;
    }

    public override void SetLevelRating(bool _win)
    {
        // A wave number at or below maxWaveNum rates 0; above it, 1 plus one more for every 5
        // extra waves. With maxWaveNum 10, reaching wave 11 rates 1 + floor(0.2) = 1.
        levelRating = (waveNum <= maxWaveNum) ? 0 : 1 + Mathf.FloorToInt((waveNum - maxWaveNum) / 5f) ;
        base.SetLevelRating(_win);
    }

    private void BaseDestroyedProcession(int destroyedBaseTeamId)
    {
        // A destroyed base ends the game with that base's team as the loser.
        SendGameOverPRC(false, destroyedBaseTeamId);
    }

    /// <summary>
    /// Any tier outside 1–5 falls back to the tier 1 prefabs.
    /// </summary>
    private GameObject[] GetActorsArray(int tier)
    {
        switch (tier)
        {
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
        }
        return actorPrefabsTier1;
    }

    protected override void FindElements()
    {
        base.FindElements();
        basePositionAlly = GameObject.Find("BaseSpawnPos1");

        respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
        Debug.Log("Respawn " + respawnPositions.Length);
        if (respawnPositions != null)
        {
            Vector3 turretPos = basePositionAlly.transform.position;
            for (int i = 0; i < respawnPositions.Length; i++)
            {
                // Each respawn point is turned to face the ally base horizontally, since the
                // height difference is zeroed.
                Vector3 direction = turretPos - respawnPositions[i].transform.position;
                direction.y = 0;
                Quaternion tRotation = Quaternion.LookRotation(direction);

                respawnPositions[i].transform.rotation = tRotation;

                if (direction.magnitude > 35f)
                {
                    waveSpawnPositionsList.Add(respawnPositions[i].transform);
                }
            }
        }

        // Reads mission settings after base.FindElements has loaded missionData.
        GetSceneSettings();
    }

    private void GetSceneSettings()
    {
        startEnemyCount = missionData.startEnemyCount;
        startEnemyPower = missionData.startEnemyPower;
        startEnemyTier = missionData.startEnemyTier;
        maxWaveNum = missionData.maxWaveNum;
        bossWaveEvery = missionData.bossWaveEvery;
        finalWave = maxWaveNum;
    }
    #endregion

    #region ServerControlledVatiables

    /// <summary>
    /// Writes the float wave power and then the int wave number; reads must take them in the same
    /// order and types.
    /// </summary>
    protected override void CustomSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        base.CustomSerializeView(stream, info);
        if (stream.isWriting)
        {
            stream.SendNext(powerSpawnedInWave);
            stream.SendNext(waveNum);
        }
        else
        {
            powerSpawnedInWave = (float)stream.ReceiveNext();
            waveNum = (int)stream.ReceiveNext();
        }
    }

    private void SubsribeEvents()
    {
        CharacterStats.OnBaseDestroyed += new CharacterStats.BaseDestroyed(BaseDestroyedProcession);
    }

    private void UnsubscribeEvents()
    {
        CharacterStats.OnBaseDestroyed -= new CharacterStats.BaseDestroyed(BaseDestroyedProcession);
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        UnsubscribeEvents();
        // Clearing the flag lets a later DirectorStart begin a new wave loop.
        waveCorRunning = false;
    }
    #endregion
}
