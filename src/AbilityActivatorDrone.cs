/*
 * Spawns spawnCount networked actors, such as drones or vehicles, at the barrel end. It first
 * destroys enough of the owner's existing actors of the same searchable type to stay within
 * maxActorsOnScene, then starts the cooldown. When no prefab is assigned, the prefab comes from
 * the saved drone or vehicle selection, and the searchable type is always read back from the
 * prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbilityActivatorDrone : AbilityActivator {

    [Space(20)]

    public SearchableCharacter.SearchableCharacterType searchableCharacterType;
    ItemUnlocksData.ItemType itemType;

    public GameObject spawnPrefab;
    public Transform barrelEndTransform;
    public bool setDroneProtector = true;
    public int spawnCount = 1;
    public int maxActorsOnScene = 2;

    GameObject spawnedActor;

    List <SearchableCharacter> scTemp = new List <SearchableCharacter>();

    public override void Fire()
    {
        base.Fire();

        // base.Fire returns nothing, so the cooldown is checked again here to skip spawning after
        // a refusal.
        if (cooldown)
        {
            return;
        }

        StartCoroutine(SpawnCor());
    }

    public override bool CheckReadyToFire()
    {
        return (maxActorsOnScene > 0 ? true : true);
    }

    IEnumerator SpawnCor()
    {
        int spawned = 0;

        scTemp = SearchableCharacter.GetSearchableCharacters(networkAgent.PlayerId, false, searchableCharacterType);
        int spawnedCount = scTemp.Count;
        // Example: 2 actors on scene, spawnCount 1 and maxActorsOnScene 2 give 2+1-2 = 1, so the
        // first entry in the list is destroyed. Mathf.Min keeps the count of removals within the
        // list length.
        if (spawnedCount + spawnCount > maxActorsOnScene)
        {
            for (int i = 0; i < Mathf.Min(spawnedCount, spawnedCount + spawnCount - maxActorsOnScene); i++)
            {
                CharacterStats cs = scTemp[i].csCharacterStats;

                // The large damage value destroys the actor through the normal damage path.
                cs.TakeDamage(Bullet.DamageType.Ballistic, 10000f, 1f, cs.transform.position, Vector3.zero,
                    10000f, 0, -777);
            }
        }

        while (spawned < spawnCount)
        {
            // Each extra actor is placed one more unit along world z than the one before, so the
            // actors do not spawn on top of each other.
            Vector3 spawnPos = new Vector3(barrelEndTransform.position.x , barrelEndTransform.position.y ,barrelEndTransform.position.z + spawned );
            spawnedActor = networkAgent.ClientSpawn(spawnPrefab.name, setDroneProtector, spawnPos, barrelEndTransform.rotation);

            CharacterStats cs = spawnedActor.GetComponent<CharacterStats>();
            cs.searchableCharacterType = searchableCharacterType;
            cs.MySearchableCharacter.searchableCharacterType = searchableCharacterType;
            spawned++;

            yield return null;
        }

        // FindComponents raises spawnCount to at least 1, so the cooldown starts each time the
        // loop finishes.
        if (spawned > 0)
            StartCoroutine(RegenCor(0));
    }

    protected void SetBullet()
    {
        if (spawnPrefab == null)
        {
            int value = 0;
            if (searchableCharacterType == SearchableCharacter.SearchableCharacterType.Drone)
            {
                value = PlayerPrefs.GetInt(ArmoryManager.supportPrefsKey, 0);
                itemType = ItemUnlocksData.ItemType.Drone;
            }
            else  if (searchableCharacterType == SearchableCharacter.SearchableCharacterType.Vehicle)
            {
                value = PlayerPrefs.GetInt(ArmoryManager.vehiclePrefsKey, 0);
                itemType = ItemUnlocksData.ItemType.Vehicle;
            }

            spawnPrefab = ItemsStatsContainer.GetItemStats(itemType, value).prefab;
        }

        // The prefab's CharacterStats decides the final searchable type, overriding the inspector
        // value.
        searchableCharacterType = spawnPrefab.GetComponent<CharacterStats>().searchableCharacterType;
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        if (barrelEndTransform == null)
        {
            Transform[] trs = GetComponentsInChildren<Transform>(true);

            foreach (Transform tr in trs)
            {
                // Takes the first child whose name contains "BarrelEnd" in any letter case, and
                // only when no transform was assigned.
                if (tr.name.IndexOf("BarrelEnd", System.StringComparison.OrdinalIgnoreCase) != -1)
                {
                    barrelEndTransform = tr;
                    break;
                }
            }
        }

        SetBullet();

        if (spawnCount < 1)
            spawnCount = 1;
    }

}
