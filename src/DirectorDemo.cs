/*
 * Runs the demo scene: DirectorStart spawns the local player and then loops forever. Every
 * cooldownTime seconds it spawns one enemy with id -777 while fewer than maxEnemiesCount are
 * present, cycling through the Respawn-tagged points. Enemies come from the Spawn extension rather
 * than PhotonNetwork. When a player is destroyed, the demo respawns them after the same cooldown
 * if play is still offline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Photon;

public class DirectorDemo : Director
{
    #region variables
    public GameObject EnemyPrefab;
    public GameObject flashPrefab;

    //References
    private GameObject spawnedObject;
    private GameObject[] respawnPositions;
    private int spawnedEnemiesCount;
    private int currentSpawnPosNum;
    private WaitForSeconds cooldownWait;
    private NetworkAgent na;

    /// <summary>
    /// A float, compared directly with the int count of live enemies.
    /// </summary>
    public float maxEnemiesCount = 3f;
    public float cooldownTime = 1f;

    private int playerId = -777;
    private int teamId = -777;
    #endregion

    #region Place

    /// <summary>
    /// Does not call the base method. It spawns the demo character and starts the endless spawn loop.
    /// </summary>
    public override void DirectorStart()
    {
        ObjectFinder.GetPlayerSpawner().PlayerSpawn();
        StartCoroutine(EnemySpawnCor());
    }

    #endregion

    #region Methods

    private IEnumerator EnemySpawnCor()
    {

        while (true)
        {
            // cooldownWait is built in FindElements during Awake, before DirectorStart can run.
            yield return cooldownWait;

            spawnedEnemiesCount = SearchableCharacter.CountSearchableCharacters(teamId, true);
            if (spawnedEnemiesCount < maxEnemiesCount)
            {
                // The point index wraps, so three Respawn points are used in the order 0, 1, 2, 0;
                // at least one point must exist.
                SpawnEnemy(respawnPositions[currentSpawnPosNum].transform.position);
                currentSpawnPosNum++;
                if (currentSpawnPosNum >= respawnPositions.Length)
                {
                    currentSpawnPosNum = 0;
                }
            }
        }
    }

    public void SpawnEnemy(Vector3 spawnPos)
    {
        // The flash effect is optional, and the enemy spawns even without it.
        if(flashPrefab != null)
            flashPrefab.Spawn(spawnPos, Quaternion.identity);

        spawnedObject = EnemyPrefab.Spawn(spawnPos, Quaternion.identity);
		na = spawnedObject.GetComponent<NetworkAgent>();
		if (na != null)
        {
			na.SetCharacter(playerId, teamId, (int)Bullet.DamageType.Ballistic);
		}
    }

    protected override void FindElements()
    {
        base.FindElements();
        respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
        // The wait is built once from cooldownTime, so later changes to cooldownTime do not affect
        // it.
        cooldownWait = new WaitForSeconds(cooldownTime);
    }

    // A fallen demo character comes back after the cooldown.
    private void PlayerRespawn()
    {
        StartCoroutine(PlayerRespawnCor());
    }

    private IEnumerator PlayerRespawnCor()
    {
        yield return cooldownWait;
        // Only while the demo's offline room lasts; the multiplayer screen goes online.
        if (PhotonNetwork.offlineMode)
        {
            ObjectFinder.GetPlayerSpawner().PlayerSpawn();
        }
    }

    private void OnEnable()
    {
        // Added in OnEnable and removed in OnDisable, where pending respawn coroutines are also
        // stopped.
        CharacterStats.OnPlayerDestroyed += PlayerRespawn;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        CharacterStats.OnPlayerDestroyed -= PlayerRespawn;
    }
    #endregion
}
