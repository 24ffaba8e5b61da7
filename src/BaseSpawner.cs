/*
 * Runs a networked base that, on the master client, periodically spawns waves of medic, boss and
 * regular actors under per-class power and count budgets. Start resolves components and mission
 * data through FindElements, and after a five-second wait starts ReinforcementsCor and GameTimer.
 * Each reinforcement tick can rescale base health, then launches SpawnCor. SpawnCor asks the
 * GetWaveSettings hook for this wave's budgets and spawns one actor per cooldown until a budget
 * runs out. Subclasses supply budgets, spawning, health and material through the virtual hooks,
 * and gameTime is streamed so other clients hold the current value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseSpawner: Photon.PunBehaviour, IPunObservable {

    public float startHealth = 2000;
    public float startReinforcementsCooldownTime = 35f;
    public float cooldownTime = 1;
    public int maxCountOnSceneMedic = 2;
    public int maxCountOnSceneRegular = 12;
    public int maxCountOnSceneBoss = 2;
    /// <summary>
    /// Caps all classes together and is checked in every spawn loop next to the per-class count
    /// cap.
    /// </summary>
    public int maxCountOnSceneTotal = 17;

    public bool increaseHealthWithPlayersCount;
    public bool regenerate;
    public ForceFieldNetworked forceField;
    public Transform[] respawnPositions;

    [Space(10)]
    [SerializeField]
    protected int currentTier;
    /// <summary>
    /// Set by SetBaseStats, and used as the pause between reinforcement ticks through
    /// reinforcementsWait.
    /// </summary>
    protected float maxReinforcementsCooldownTime;

    [Space(10)]
    [SerializeField]
    protected int maxPowerOnSceneRegular;
    [SerializeField]
    protected int currentPowerOnSceneRegular;
    [SerializeField]
    protected int currentSpawnedPowerRegular;
    [SerializeField]
    protected int currentCountOnSceneRegular;

    [Space(10)]
    [SerializeField]
    protected int maxPowerOnSceneMedic;
    [SerializeField]
    protected int currentPowerOnSceneMedic;
    [SerializeField]
    protected int currentSpawnedPowerMedic;
    [SerializeField]
    protected int currentCountOnSceneMedic;

    [Space(10)]
    [SerializeField]
    protected int maxPowerOnSceneBoss;
    [SerializeField]
    protected int currentPowerOnSceneBoss;
    [SerializeField]
    protected int currentSpawnedPowerBoss;
    [SerializeField]
    protected int currentCountOnSceneBoss;

    [Space(10)]
    [SerializeField]
    protected int totalActorsOnScene;

    public GameObject[] actorPrefabs;

    public GameObject actorPrefabMedic;
    public GameObject[] actorPrefabsTier1;
    public GameObject[] actorPrefabsTier2;
    public GameObject[] actorPrefabsTier3;
    public GameObject[] actorPrefabsTier4;
    public GameObject[] actorPrefabsTier5;

    /// <summary>
    /// The tier UpdateActorsTier last applied, so it can tell when the prefab set must be reloaded.
    /// </summary>
    protected int tierTemp;
    /// <summary>
    /// One index into actorPrefabs, shared by the boss and regular sections, so the regular cycle
    /// continues from wherever the boss pick left it.
    /// </summary>
    protected int currentActorInListNum;
    protected int spawnPosCount;
    protected int currentSpawnPosNum;
    protected int actorPower;
    protected int myLevNum;
    protected int gameTime;
    protected int playersCount;
    protected int enemyDamageTypeId;

    protected int startPower = 10;
    protected int startTier = 1;

    protected GameObject actorPrefab;
    protected NetworkAgent myNetworkAgent;
    protected CharacterStats characterStats;
    protected GameObject spawnedActor;

    protected WaitForSeconds reinforcementsWait;
    protected WaitForSeconds cooldownWait;

    /// <summary>
    /// Stays -999 until Start copies the values from NetworkAgent.
    /// </summary>
    protected int playerId = -999;
    protected int teamId = -999;
    protected List<int> damageTypeList = new List<int>();

    protected NetworkAgent na;
    protected Ai ai;
    protected MissionData missionData;
    protected const string pathLevelsPVEStatsContainer = "LevelsPVEStatsCollection";

    protected Coroutine reinforcementsCor;
    protected Coroutine spawnCor;
    protected Coroutine timerCor;

    protected WaitForSeconds startWait = new WaitForSeconds(5);

    protected float health;
    protected float floatTime;
    protected float healthPersent;

    Vector2 countAndPower;

    private void Start () {
        // Must run first, because it assigns the myNetworkAgent read on the next line.
        FindElements();
        playerId = myNetworkAgent.PlayerId;
        teamId = myNetworkAgent.TeamId;

        SetBaseMaterial();

        // Only the master client spawns; other clients only receive gameTime through
        // OnPhotonSerializeView.
        if (PhotonNetwork.isMasterClient && isActiveAndEnabled) {
            StartCoroutine(StartActorsSpawn());
        }
    }

    private IEnumerator StartActorsSpawn() {
        yield return startWait;
        StartSpawner();
    }

    /// <summary>
    /// Has no startWait, so when OnMasterClientSwitched calls it the new master resumes spawning at
    /// once.
    /// </summary>
    private void StartSpawner() {
        if (isActiveAndEnabled) {
            reinforcementsCor = StartCoroutine(ReinforcementsCor());

            timerCor = StartCoroutine(GameTimer());
        }
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
        base.OnMasterClientSwitched(newMasterClient);
        // Only scene-owned views react; on any client that is not the new master, every coroutine,
        // including spawning and the timer, is stopped.
        if (!photonView.isSceneView) { return; }
        if (PhotonNetwork.isMasterClient) {
            StartSpawner();
        } else { StopAllCoroutines(); }
    }

    private IEnumerator GameTimer() {
        // A new host goes on from the gameTime the previous host sent.
        floatTime = gameTime;
        for (;;) {
            floatTime += Time.deltaTime;
            gameTime = (int)floatTime;
            yield return null;
        }
    }

    private IEnumerator ReinforcementsCor() {
        MissionData missionData = MissionDataContainer.GetMissionData();
        startTier = missionData.startEnemyTier;
        currentTier = startTier;
        
        // Recomputes the regular budget as startTier × 12, replacing the startTier ×
        // startEnemyCount value from FindElements; for example, tier 2 gives 24 until
        // GetWaveSettings sets its own value.
        startPower = startTier * 12;
        maxPowerOnSceneRegular = startPower;

        for(;;) {
            if (increaseHealthWithPlayersCount) { UpdateBaseHealth(); }
            if (CheckSpawnStartConditions()) {
                spawnCor = StartCoroutine(SpawnCor());
            }
            yield return reinforcementsWait;
        }
    }

    /// <summary>
    /// Runs the medic, boss and regular sections in that order, each to completion, yielding
    /// cooldownWait after every actor it spawns.
    /// </summary>
    protected virtual IEnumerator SpawnCor() {
        GetWaveSettings();

        if (maxPowerOnSceneMedic > 0 && actorPrefabMedic != null) {
            actorPower = actorPrefabMedic.GetComponent<CharacterStats>().power;
            currentSpawnedPowerMedic = 0;
            countAndPower = SearchableCharacter.GetCountAndPower(playerId, false, SearchableCharacter.SearchableCharacterType.Medic);
            currentCountOnSceneMedic = (int)countAndPower.x;
            currentPowerOnSceneMedic = (int)countAndPower.y;
            totalActorsOnScene = SearchableCharacter.CountSearchableCharacters(playerId, false);
            // Example: with a budget of 36, actorPower 12 and nothing on scene, the loop spawns
            // three actors (12, 24, 36) and stops because 48 exceeds 36.
            while (
                currentPowerOnSceneMedic + actorPower <= maxPowerOnSceneMedic &&
                currentSpawnedPowerMedic + actorPower <= maxPowerOnSceneMedic &&
                currentCountOnSceneMedic < maxCountOnSceneMedic &&
                totalActorsOnScene < maxCountOnSceneTotal) {
                // Re-reads the scene count and power, then adds the actor about to spawn, so the
                // next loop check already includes it.
                countAndPower = SearchableCharacter.GetCountAndPower(playerId, false, SearchableCharacter.SearchableCharacterType.Medic);
                currentCountOnSceneMedic = (int)countAndPower.x + 1;
                currentPowerOnSceneMedic = (int)countAndPower.y + actorPower;
                currentSpawnedPowerMedic = currentSpawnedPowerMedic + actorPower;
                totalActorsOnScene = SearchableCharacter.CountSearchableCharacters(playerId, false) + 1;
                SpawnActor(actorPrefabMedic, GetSpawnPos(), 0);
                yield return cooldownWait;
            }
        }

        if (maxPowerOnSceneBoss > 0) {
            // Bosses come from the tier-5 set; one random prefab and one damage type serve the
            // whole section.
            actorPrefabs = GetActorsColletion(5);
            currentActorInListNum = Random.Range(0, actorPrefabs.Length);
            actorPower = actorPrefabs[currentActorInListNum].GetComponent<CharacterStats>().power;
            currentSpawnedPowerBoss = 0;
            countAndPower = SearchableCharacter.GetCountAndPower(playerId, false, SearchableCharacter.SearchableCharacterType.Boss);
            currentCountOnSceneBoss = (int)countAndPower.x;
            currentPowerOnSceneBoss = (int)countAndPower.y;
            totalActorsOnScene = SearchableCharacter.CountSearchableCharacters(playerId, false) - 1;
            enemyDamageTypeId = damageTypeList[Random.Range(0, damageTypeList.Count)];
            while (
                currentPowerOnSceneBoss + actorPower <= maxPowerOnSceneBoss &&
                currentSpawnedPowerBoss + actorPower <= maxPowerOnSceneBoss &&
                currentCountOnSceneBoss < maxCountOnSceneBoss &&
                totalActorsOnScene < maxCountOnSceneTotal) {
                // The subclass condition is checked again before each boss and each regular actor;
                // the medic loop does not check it.
                if (!CheckSpawnStartConditions()) { yield break; }
                countAndPower = SearchableCharacter.GetCountAndPower(playerId, false, SearchableCharacter.SearchableCharacterType.Boss);
                currentCountOnSceneBoss = (int)countAndPower.x + 1;
                currentPowerOnSceneBoss = (int)countAndPower.y + actorPower;
                currentSpawnedPowerBoss = currentSpawnedPowerBoss + actorPower;
                totalActorsOnScene = SearchableCharacter.CountSearchableCharacters(playerId, false) + 1;
                SpawnActor(actorPrefabs[currentActorInListNum], GetSpawnPos(), enemyDamageTypeId);
                yield return cooldownWait;
            }
        }

        if (maxPowerOnSceneRegular > 0) {
            actorPrefabs = GetActorsColletion(currentTier);
            // Steps to the next prefab each wave and jumps to a random index once past the end;
            // with 3 prefabs, index 2 becomes 3 and is replaced by a random 0 to 2.
            currentActorInListNum++;
            if (currentActorInListNum > actorPrefabs.Length - 1) { currentActorInListNum = Random.Range(0, actorPrefabs.Length); }
            actorPower = actorPrefabs[currentActorInListNum].GetComponent<CharacterStats>().power;
            currentSpawnedPowerRegular = 0;
            countAndPower = SearchableCharacter.GetCountAndPower(playerId, false, SearchableCharacter.SearchableCharacterType.Default);
            currentCountOnSceneRegular = (int)countAndPower.x;
            currentPowerOnSceneRegular = (int)countAndPower.y;
            totalActorsOnScene = SearchableCharacter.CountSearchableCharacters(playerId, false);
            enemyDamageTypeId = damageTypeList[Random.Range(0, damageTypeList.Count)];
            while (
                currentPowerOnSceneRegular + actorPower <= maxPowerOnSceneRegular &&
                currentSpawnedPowerRegular + actorPower <= maxPowerOnSceneRegular &&
                currentCountOnSceneRegular < maxCountOnSceneRegular &&
                totalActorsOnScene < maxCountOnSceneTotal) {
                if (!CheckSpawnStartConditions()) { yield break; }

                countAndPower = SearchableCharacter.GetCountAndPower(playerId, false, SearchableCharacter.SearchableCharacterType.Default);
                currentCountOnSceneRegular = (int)countAndPower.x + 1;
                currentPowerOnSceneRegular = (int)countAndPower.y + actorPower;
                currentSpawnedPowerRegular = currentSpawnedPowerRegular + actorPower;
                totalActorsOnScene = SearchableCharacter.CountSearchableCharacters(playerId, false) + 1;
                SpawnActor(actorPrefabs[currentActorInListNum], GetSpawnPos(), enemyDamageTypeId);
                yield return cooldownWait;
            }
        }
    }

    /// <summary>
    /// Hook defaults: spawning is always allowed, and the material, wave, spawn and health hooks do
    /// nothing until a subclass overrides them.
    /// </summary>
    protected virtual bool CheckSpawnStartConditions() {
        return true;
    }

    protected virtual void SetBaseMaterial() {

    }

    protected virtual void GetWaveSettings() {

    }

    /// <summary>
    /// Any tier outside 1 to 5 falls back to the tier-1 set.
    /// </summary>
    protected GameObject[] GetActorsColletion(int tier) {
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
            default:
                return actorPrefabsTier1;
        }
    }

    protected Transform GetSpawnPos() {
        // Round-robin that increments before reading, so starting from 0 with 3 positions it
        // returns 1, 2, 0, 1 and so on; respawnPositions must not be empty.
        currentSpawnPosNum++;
        if (currentSpawnPosNum >= respawnPositions.Length) { currentSpawnPosNum = 0; }
        return respawnPositions[currentSpawnPosNum];
    }

    protected virtual void SpawnActor(GameObject actorPrefab, Transform spawnPosTransform, int damageTypeId) {

    }

    protected virtual void UpdateBaseHealth() {

    }


    protected void UpdateActorsTier() {
        // Reloads the set and picks a random index only when the tier has changed, so a steady
        // tier keeps its cycling order.
        if (currentTier != tierTemp) {
            tierTemp = currentTier;
            actorPrefabs = GetActorsColletion(currentTier);
            currentActorInListNum = Random.Range(0, actorPrefabs.Length);
        }

    }

    protected void SetBaseStats(int tier) {
        // Each tier above 1 shortens the interval by 2.5 s; for example, 35 s at tier 3 gives 35 -
        // 5 = 30 s.
        maxReinforcementsCooldownTime = startReinforcementsCooldownTime - (2.5f * (tier - 1));
        reinforcementsWait = new WaitForSeconds(maxReinforcementsCooldownTime);
    }

    protected virtual void FindElements() {
        myNetworkAgent = GetComponent<NetworkAgent>();
        cooldownWait = new WaitForSeconds(cooldownTime);
        characterStats = GetComponent<CharacterStats>();
        ai = GetComponent<Ai>();
        tierTemp = 0;

        // Sets the starting tier and regular budget from mission data; for example, tier 2 with
        // startEnemyCount 6 gives 12.
        missionData = MissionDataContainer.GetMissionData();
        startTier = missionData.startEnemyTier;
        currentTier = startTier;
        
        startPower = startTier * missionData.startEnemyCount;
        maxPowerOnSceneRegular = startPower;


        // Appended on every call; each spawn section picks one of these damage type ids at random.
        damageTypeList.Add(0);
        damageTypeList.Add(1);
        damageTypeList.Add(2);
        SetBaseStats(startTier);
    }

    private void OnDisable() {
        // Re-enabling does not restart spawning, because Start runs only once.
        StopAllCoroutines();

    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        // The writer sends gameTime, and readers overwrite their local copy with it.
        if (stream.isWriting) {
            stream.SendNext(gameTime);
        } else {
            gameTime = (int)stream.ReceiveNext();
        }
    }
}
