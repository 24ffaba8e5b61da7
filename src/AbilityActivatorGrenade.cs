/*
 * Fires one networked projectile from a child named exactly "BarrelEnd" and tags it with the
 * owner's player and team ids, then starts the cooldown. When no prefab is assigned, it uses the
 * saved grenade selection, with 0 as the default.
 */
using UnityEngine;

public class AbilityActivatorGrenade : AbilityActivator {

    public GameObject spawnPrefab;

    GameObject spawnedActor;
    Transform barrelEndTransform;

    [Space(20)]
    public bool setDroneProtector = true;
    public int maxActorsOnScene = 2;

    public override void Fire()
    {
        base.Fire();

        if (cooldown)
        {
            return;
        }

        // The cooldown check above stops a refused fire from spawning a projectile.
        spawnedActor = networkAgent.ClientSpawn(spawnPrefab.name, setDroneProtector, barrelEndTransform.position, barrelEndTransform.rotation);

        Transform point = spawnedActor.transform;
        point.GetComponent<Bullet>().SetBullet( networkAgent.PlayerId, networkAgent.TeamId, 0, 0, -1 );

        StartCoroutine(RegenCor(0));
    }

    protected void SetBullet()
    {
        if (spawnPrefab == null)
        {
            int value = PlayerPrefs.GetInt(ArmoryManager.grenadePrefsKey, 0);
            spawnPrefab = ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Grenade, value).prefab;
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        // Only an exact name match counts, and the loop does not stop early, so the last matching
        // child wins.
        Transform[] trs = GetComponentsInChildren<Transform>(true);

        foreach (Transform tr in trs)
        {
            switch (tr.name)
            {
                case "BarrelEnd":
                    barrelEndTransform = tr;
                    break;
            }
        }

        SetBullet();
    }
    
}
