/*
 * Allied base spawner whose wave size shrinks as score counters for team 0 appear, and which
 * spawns only while there are three or fewer players. GetWaveSettings picks the tier and budgets
 * from the base's health ratio. SpawnActor creates scene objects on the master, tagged with this
 * base's player, team and damage type. UpdateBaseHealth rescales maximum health with tier and
 * player count while keeping the current ratio.
 */
using UnityEngine;

public class BaseSpawnerAlly : BaseSpawner {
    protected override void GetWaveSettings() {
        health = characterStats.currentHealth / characterStats.maxHealth;
        tierTemp = currentTier;
        actorPrefabs = GetActorsColletion(currentTier);
        int medicPower = 0;
        if (actorPrefabMedic != null) { medicPower = actorPrefabMedic.GetComponent<CharacterStats>().power; }

        maxCountOnSceneRegular = GetActorsCount();

        // Health bands: above 70% uses the start tier with no medics or bosses; above 35% goes one
        // tier up (capped at 4) and allows one medic's power; otherwise it adds a boss budget of
        // 15, two medics and weapon 1.
        if (health > 0.7f) {
            currentTier = startTier;
            int actorPower = actorPrefabs[0].GetComponent<CharacterStats>().power;
            // The budget is the count times the power of the set's first prefab; for example, 3
            // actors at power 12 give 36.
            maxPowerOnSceneRegular = maxCountOnSceneRegular * actorPower;
            maxPowerOnSceneMedic = 0;
            maxPowerOnSceneBoss = 0;
            ai.WeaponChange(0);
        } else if (health > 0.35f) {
            currentTier = startTier + 1;
            currentTier = currentTier <= 4 ? currentTier : 4;
            UpdateActorsTier();
            int actorPower = actorPrefabs[0].GetComponent<CharacterStats>().power;
            maxPowerOnSceneRegular = maxCountOnSceneRegular * actorPower;
            maxPowerOnSceneMedic = medicPower;
            maxPowerOnSceneBoss = 0;
            ai.WeaponChange(0);
        } else {
            currentTier = startTier + 1;
            currentTier = currentTier <= 4 ? currentTier : 4;
            UpdateActorsTier();
            int actorPower = actorPrefabs[0].GetComponent<CharacterStats>().power;
            maxPowerOnSceneRegular = maxCountOnSceneRegular * actorPower;
            maxPowerOnSceneMedic = 2 * medicPower;
            maxPowerOnSceneBoss = 15;
            ai.WeaponChange(1);
        }
    }

    private int GetActorsCount() {
        int playerCount = NetworkScoreCounter.CountScoreCounters(0);
        // One score counter leaves room for 3 actors, and four counters leave none.
        return 4 - playerCount;
    }

    protected override bool CheckSpawnStartConditions() {
        return NetworkScoreManager.PlayersCount <= 3;
    }

    protected override void SpawnActor(GameObject _actorPrefab, Transform _spawnPosTransform, int _damageTypeId) {
        if (!PhotonNetwork.isMasterClient) { return; }
        spawnedActor = PhotonNetwork.InstantiateSceneObject(_actorPrefab.name, _spawnPosTransform.position, _spawnPosTransform.rotation, 0, null);
        spawnedActor.GetComponent<NetworkAgent>().SetCharacter(playerId, teamId, _damageTypeId);

    }

    protected override void UpdateBaseHealth() {
        playersCount = NetworkScoreManager.PlayersCount;
        healthPersent = characterStats.currentHealth / characterStats.maxHealth;

        // The ratio is read before the maximum changes, so it is kept. Example: tier 2 with 3
        // players gives 2000 + 1500 + 1000 = 4500, and the force field gets 1 + 3 × 0.2 = 1.6.
        characterStats.maxHealth = startHealth + (startTier - 1) * 1500 + (playersCount - 1) * 500;
        characterStats.currentHealth = characterStats.maxHealth * healthPersent;
        if (forceField != null) {
            forceField.SetMaxHp(1f + (playersCount - 1 + (startTier - 1)) * 0.2f);
        }
    }
}
