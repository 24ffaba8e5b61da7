/*
 * Team-mode base spawner that adds AI actors to a side according to how many human players each
 * team has. Every wave it forces tier 3, resets the reinforcement interval to its tier-1 value and
 * sizes the regular group from GetActorsCount. Once base health is 25% or below, it goes up to
 * tier 4 and adds one medic's power. The base and each spawned actor get the team's material
 * through CharacterCustomizer, and base health is never rescaled.
 */
using UnityEngine;

public class BaseSpawnerTeam : BaseSpawner {

    [SerializeField]
    private int myMaterialIndex;

    private NetworkAgent networkAgent;
    private int playerCountRed;
    private int playerCountBlue;

    private CharacterCustomizer spawnedCharacterCustomizer;

    protected override void GetWaveSettings() {
        health = characterStats.currentHealth / characterStats.maxHealth;
        // Overwritten on every wave, so the mission's startEnemyTier has no effect in this mode.
        startTier = 3;
        currentTier = startTier;
        SetBaseStats(1);
        tierTemp = currentTier;
        actorPrefabs = GetActorsColletion(currentTier);
        // Needs actorPrefabMedic to be assigned, since its power is read here without a check.
        int medicPower = actorPrefabMedic.GetComponent<CharacterStats>().power;

        maxCountOnSceneRegular = GetActorsCount();

        if (health > 0.25f) {
            currentTier = startTier;
            UpdateActorsTier();
            int actorPower = actorPrefabs[0].GetComponent<CharacterStats>().power;
            maxPowerOnSceneRegular = maxCountOnSceneRegular * actorPower;
            maxPowerOnSceneMedic = 0;
            maxPowerOnSceneBoss = 0;
            ai.WeaponChange(0);
        } else {
            currentTier = startTier + 1;
            currentTier = currentTier <= 4 ? currentTier : 4;
            UpdateActorsTier();
            int actorPower = actorPrefabs[0].GetComponent<CharacterStats>().power;
            maxPowerOnSceneRegular = maxCountOnSceneRegular * actorPower;
            maxPowerOnSceneMedic = medicPower;
            maxPowerOnSceneBoss = 0;
            ai.WeaponChange(0);
        }
    }

    /// <summary>
    /// Examples from this side's view: a lone player on our side gives 1, a lone enemy gives 3;
    /// with no players at all the difference is 0, so 2; 2 allies against 1 enemy gives 0, and the
    /// reverse gives 2; 7 or more players give 0.
    /// </summary>
    private int GetActorsCount() {
        playerCountRed = NetworkScoreCounter.CountScoreCounters(TeamID.Red);
        playerCountBlue = NetworkScoreCounter.CountScoreCounters(TeamID.Blue);
        int allyPlayerCount = teamId == TeamID.Red ? playerCountRed : playerCountBlue;
        int enemyPlayerCount = teamId == TeamID.Red ? playerCountBlue : playerCountRed;
        int playerCountDif = enemyPlayerCount - allyPlayerCount;
        int allPlayerCount = allyPlayerCount + enemyPlayerCount;

        int actorCount = 0;
        if (allPlayerCount == 1)
        {
            actorCount = playerCountDif <= 0 ? 1 : 3;
        }
        else if (allPlayerCount < 5)
        {
            if (playerCountDif == 0)
            {
                actorCount = 2;
            }
            else
            {
                actorCount = playerCountDif <= 0 ? 0 : 2;
            }
        }
        else if (allPlayerCount < 7)
        {
            actorCount = playerCountDif <= 0 ? 0 : 2;
        }
        else
        {
            actorCount = 0;
        }

        return actorCount;
    }

    protected override void SetBaseMaterial() {
        // Tints the base itself for teamId when a CharacterCustomizer is present.
        base.SetBaseMaterial();
        spawnedCharacterCustomizer = GetComponent<CharacterCustomizer>();
        if (spawnedCharacterCustomizer != null) { spawnedCharacterCustomizer.SetCharacterMaterial(teamId); }
    }

    protected override void SpawnActor(GameObject _actorPrefab, Transform _spawnPosTransform, int _damageTypeId) {
        if (!PhotonNetwork.isMasterClient) { return; }
        spawnedActor = PhotonNetwork.InstantiateSceneObject(_actorPrefab.name, _spawnPosTransform.position, _spawnPosTransform.rotation, 0, null);
        networkAgent = spawnedActor.GetComponent<NetworkAgent>();
        networkAgent.SetCharacter(playerId, teamId, _damageTypeId);
        spawnedCharacterCustomizer = networkAgent.GetComponent<CharacterCustomizer>();
        if (spawnedCharacterCustomizer != null) { spawnedCharacterCustomizer.SetCharacterMaterial(teamId); }
    }

    /// <summary>
    /// Left empty so team bases keep their configured health.
    /// </summary>
    protected override void UpdateBaseHealth() {

    }

    protected override void FindElements() {
        base.FindElements();
    }
}
