/*
 * Enemy base spawner whose budgets grow with the player count, with lost base health and with
 * elapsed gameTime. GetWaveSettings first sets budgets by health band, then lets gameTime past
 * four or six minutes override them, and finally calls UpdateActorsTier so the prefab set matches
 * the chosen tier. Spawning is never blocked, and spawning and health scaling work the same way as
 * in the allied spawner.
 */
using UnityEngine;

public class BaseSpawnerEnemy: BaseSpawner {

    protected override void GetWaveSettings() {
        health = characterStats.currentHealth / characterStats.maxHealth;
        tierTemp = currentTier;
        actorPrefabs = GetActorsColletion(currentTier);
        int medicPower = 0;
        if (actorPrefabMedic != null) { medicPower = actorPrefabMedic.GetComponent<CharacterStats>().power; }

        playersCount = NetworkScoreManager.PlayersCount;
        // Example: startEnemyCount 5 with 3 players gives 8; any sum above 12 is capped at 12.
        maxCountOnSceneRegular = missionData.startEnemyCount + playersCount;
        maxCountOnSceneRegular = maxCountOnSceneRegular <= 12 ? maxCountOnSceneRegular : 12;

        if (health > 0.7f) {
            currentTier = startTier;
            // Here the budget is the count times the tier, not the prefab power; for example, 8 ×
            // 2 = 16.
            maxPowerOnSceneRegular = maxCountOnSceneRegular * startTier;
            maxPowerOnSceneMedic = 0;
            maxPowerOnSceneBoss = 0;
            ai.WeaponChange(0);
        } else if (health > 0.35f) {
            currentTier = startTier + 1;
            currentTier = currentTier <= 4 ? currentTier : 4;
            maxPowerOnSceneRegular = maxCountOnSceneRegular * currentTier;
            maxPowerOnSceneMedic = 2 * medicPower;
            // Bosses join the middle band only when more than two players are present.
            if (NetworkScoreManager.PlayersCount > 2) {
                maxPowerOnSceneBoss = 15;
            } else {
                maxPowerOnSceneBoss = 0;
            }
            ai.WeaponChange(0);
        } else {
            currentTier = startTier + 1;
            currentTier = currentTier <= 4 ? currentTier : 4;
            maxPowerOnSceneRegular = 8 * currentTier;
            maxPowerOnSceneMedic = 2 * medicPower;
            maxPowerOnSceneBoss = startTier * 15;
            ai.WeaponChange(1);
        }

        // countdown stuff
        if (gameTime > 6 * 60) {
            currentTier = startTier + 1;
            currentTier = currentTier <= 4 ? currentTier : 4;
            maxPowerOnSceneRegular = 8 * currentTier;
            maxPowerOnSceneMedic = 2 * medicPower;
            maxPowerOnSceneBoss = (startTier + 1) * 15;
        } else if (gameTime > 4 * 60) {
            currentTier = startTier + 1;
            currentTier = currentTier <= 4 ? currentTier : 4;
            maxPowerOnSceneRegular = 12 * currentTier;
            maxPowerOnSceneMedic = 2 * medicPower;
            if (NetworkScoreManager.PlayersCount > 2) {
                maxPowerOnSceneBoss = 15;
            } else {
                maxPowerOnSceneBoss = 0;
            }
        }

        // tierTemp was set to the incoming tier, so the prefab set reloads only when the band or
        // the timer raised the tier.
        UpdateActorsTier();
    }

    protected override bool CheckSpawnStartConditions() {
        return true;
    }

    protected override void SpawnActor(GameObject _actorPrefab, Transform _spawnPosTransform, int _damageTypeId) {
        if (!PhotonNetwork.isMasterClient) { return; }
        spawnedActor = PhotonNetwork.InstantiateSceneObject(_actorPrefab.name, _spawnPosTransform.position, _spawnPosTransform.rotation, 0, null);
        spawnedActor.GetComponent<NetworkAgent>().SetCharacter(playerId, teamId, _damageTypeId);

    }

    protected override void UpdateBaseHealth() {
        playersCount = NetworkScoreManager.PlayersCount;
        healthPersent = characterStats.currentHealth / characterStats.maxHealth;

        characterStats.maxHealth = startHealth + (startTier - 1) * 1500 + (playersCount - 1) * 500;
        characterStats.currentHealth = characterStats.maxHealth * healthPersent;
        if (forceField != null) {
            forceField.SetMaxHp(1f + (playersCount - 1 + (startTier - 1)) * 0.2f);
        }
    }
}
