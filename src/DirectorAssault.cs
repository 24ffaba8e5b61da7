/*
 * Runs assault mode: one second after DirectorStart the master spawns the ally base at
 * BaseSpawnPos1, and half a second later the enemy base at BaseSpawnPos2. In team mode both bases
 * use the team prefab, with player ids -1 and -2 and teams 0 and 1; otherwise the enemy base uses
 * its own prefab with id -777 for both. When a base-destroyed event arrives, the master kills that
 * team's AI characters, and game over is sent with that team as the loser.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using Photon;

public class DirectorAssault : Director
{
	#region variables
	public GameObject allyBasePrefab;
	public GameObject enemyBasePrefab;
	public GameObject allyBaseTeamPrefab;


	//Base positions
	private GameObject basePositionAlly;
	private GameObject basePositionEnemy;

	//References
	private GameObject spawnedObject;
	private WaitForSeconds cooldownWait;
	private NetworkAgent na;

	List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    #endregion

    #region Place

    public void OnEnable()
    {
        SubsribeEvents();
    }

    public override void DirectorStart()
    {
        base.DirectorStart();

        StartCoroutine(SpawnBaseCor());
    }

    public override void DirectorStop()
    {
        base.DirectorStop();
    }

    #endregion

    #region Methods

    private IEnumerator SpawnBaseCor()
    {
        yield return new WaitForSeconds(1);
        // A missing spawn point in the scene means that base is skipped.
        if(basePositionAlly != null)
        {
            if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.TeamAssault)
            {
                SpawnBase(allyBaseTeamPrefab, basePositionAlly.transform, -1, 0);
            }
            else
            {
                SpawnBase(allyBasePrefab, basePositionAlly.transform, -1, 0);
            }
        }

        yield return new WaitForSeconds(.5f);
        if (basePositionEnemy != null)
        {
            if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.TeamAssault)
            {
                SpawnBase(allyBaseTeamPrefab, basePositionEnemy.transform, -2, 1);
            }
            else
            {
                SpawnBase(enemyBasePrefab, basePositionEnemy.transform, -777, -777);
            }
        }
    }

    private void SpawnBase(GameObject prefab, Transform positionTransform, int newPlayerId, int newTeamId)
    {
        // Scene objects are created only by the master.
        if (!PhotonNetwork.isMasterClient)
            return;

        searchableCharacters = CharacterStats.searhableCharacters;
        for (int i = 0; i < searchableCharacters.Count; i++)
        {
            // If a base with this player id already exists, none is spawned. This covers a new
            // master rerunning DirectorStart after a master switch.
            if (searchableCharacters[i].scPlayerId == newPlayerId && searchableCharacters[i].GetComponent<BaseSpawner>() != null)
            {
                return;
            }
        }

        GameObject sObject = PhotonNetwork.InstantiateSceneObject(prefab.name, positionTransform.position, positionTransform.rotation, 0, null);
        NetworkAgent nAgent = sObject.GetComponent<NetworkAgent>();

        // The spawned base is given its player id, team and ballistic damage type.
        nAgent.SetCharacter(newPlayerId, newTeamId, (int)Bullet.DamageType.Ballistic);
    }

    private void BaseDestroyedProcession(int destroyedBaseTeamId)
    {
        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(DestroyAllActorsCor(destroyedBaseTeamId));
        }

        // Called on every client, but SendGameOverPRC only sends from the master and ignores a
        // game that is already over.
        SendGameOverPRC(false, destroyedBaseTeamId);
    }

    public override void SetLevelRating(bool _win)
    {
        // A win rates 1 and a loss 0; the base method saves this only in offline play.
        levelRating = _win ? 1 : 0;
        base.SetLevelRating(_win);
    }

    #endregion

    #region ServerControlledVatiables

    private void SubsribeEvents()
    {
        // Added in OnEnable and removed in OnDisable. A new delegate for the same method on the
        // same instance is equal to this one, so -= removes it.
        CharacterStats.OnBaseDestroyed += new CharacterStats.BaseDestroyed(BaseDestroyedProcession);
    }

    private void UnsubscribeEvents()
    {
        CharacterStats.OnBaseDestroyed -= new CharacterStats.BaseDestroyed(BaseDestroyedProcession);

    }

    protected override void FindElements()
    {
		base.FindElements();
        // Found by name in Awake, through the base FindElements call.
        basePositionAlly = GameObject.Find("BaseSpawnPos1");
		basePositionEnemy = GameObject.Find("BaseSpawnPos2");

	}

    private void OnDisable()
    {
        UnsubscribeEvents();
        StopAllCoroutines();
    }
    #endregion
}
