/*
 * Artillery strike that, every timeBetweenHits seconds, drops one sub-bullet on each transform in
 * hitPositions, in array order. Each sub-bullet spawns 20 units above its target and points
 * straight down at it. It gets this bullet's owner, team, scaled damage and a distance of 200.
 * Once every position has been used, the strike disables itself, and an empty array ends it on the
 * first pass.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class BulletArtStrike : Bullet {
    public GameObject subBulletPrefab;
    public Transform[] hitPositions;

    public float timeBetweenHits = 1;

    private float lifetime;
    private int hitCount;

    private float damageReduceDist;
    private NavMeshHit nmHit;
    private Vector3 upperPoint;

    private GameObject bullet;

    private void OnEnable()
    {
        StartCoroutine(ArtillaryStrike());
    }

    IEnumerator ArtillaryStrike()
    {
        lifetime = 0;
        hitCount = 0;

        while (hitCount < hitPositions.Length)
        {
            lifetime += Time.deltaTime;
            yield return null;

            // The timer restarts after each drop, so three positions with timeBetweenHits 1 take a
            // little over three seconds in total.
            if (lifetime > timeBetweenHits)
            {
                SpawnExplosion(hitPositions[hitCount].position);
                hitCount++;
                lifetime = 0;
            }
        }
        DisableBullet();
    }

    private void SpawnExplosion(Vector3 explosionPos)
    {
        // The aim vector is (0, -20, 0), so the sub-bullet always points straight down.
        upperPoint = new Vector3(explosionPos.x, explosionPos.y + 20f, explosionPos.z);
        var subBullet = subBulletPrefab.Spawn(upperPoint, Quaternion.LookRotation(explosionPos - upperPoint));
        subBullet.GetComponent<Bullet>().SetBullet(PlayerId, TeamId, damageCorrected, 200f, targetId);
    }

    protected override void FindComponents()
    {
        base.FindComponents();
    }

    protected override void CreatePool()
    {
        base.CreatePool();
        subBulletPrefab.CreatePool(1);
    }

    protected override void DisableBullet()
    {
        base.DisableBullet();

        transform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
