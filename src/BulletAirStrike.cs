/*
 * Moving strike that flies forward at bulletSpeed for maxLifeTime seconds. Each time more than
 * maxTimeBetweenHits has built up, it spawns a sub-bullet at upperHitPosition, shifted at random
 * up to one unit sideways. The sub-bullet gets this bullet's owner, team and scaled damage. If
 * setDamageAtStart is set, it can also explode once at its start point. It then lingers for
 * timeBeforeDestroy seconds and recycles itself, and OnDisable stops the coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class BulletAirStrike : Bullet {
    [Space(10)]
    public GameObject subBulletPrefab;

    public Transform upperHitPosition;
    public float maxLifeTime;
    public float maxTimeBetweenHits = 0.5f,
                    timeBeforeDestroy = 3;
    public bool     setDamageAtStart;

    private NavMeshHit nmHit;
    private Transform hitTransform;

    private Vector3 explosionPos;
    private int hitPosCount;

    private float timeDiff, 
                     lifetime,
                    timeBetweenHits;
    private int     hits,
                    maxHits;
    private float   damageReduceDist;

    private Vector3 hitPoint;

    private void OnEnable()
    {
        StartCoroutine(AirStrike());
    }

    IEnumerator AirStrike()
    {
        lifetime = 0;
        timeBetweenHits = 0;

        if(setDamageAtStart)
        {
            // Waits a frame so the spawner's SetBullet has set damage, team and layer mask.
            yield return null;
            Explode(null, myTransform.position, Quaternion.identity, false);
        }

        // Time is read before the yield, so movement and timers use the previous frame's delta.
        while (lifetime < maxLifeTime)
        {
            timeDiff = Time.deltaTime;
            lifetime += timeDiff;
            timeBetweenHits += timeDiff;

            myTransform.Translate(0, 0, bulletSpeed * timeDiff, Space.Self);
            yield return null;

            if (timeBetweenHits > maxTimeBetweenHits)
            {
                upperHitPosition.localPosition = new Vector3(Random.Range(-1f, 1f), 0, 0);
                var bullet = subBulletPrefab.Spawn(upperHitPosition.position, upperHitPosition.rotation);
                // A distance of 300 gives the sub-bullet effectiveDistance 300, and SetBullet's
                // cap brings its shootDistance to 100.
                bullet.GetComponent<Bullet>().SetBullet(PlayerId, TeamId, damageCorrected, 300f, targetId);
                timeBetweenHits = 0;
            }

        }

        // No movement or spawning here; this only waits the extra timeBeforeDestroy seconds before
        // disabling.
        while (lifetime < maxLifeTime + timeBeforeDestroy)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        DisableBullet();
    }

    protected override void CreatePool()
    {
        base.CreatePool();
        subBulletPrefab.CreatePool(1);
    }

    /// <summary>
    /// Resets rotation before handing the object back through Recycle, so the next spawn does not
    /// inherit the old heading.
    /// </summary>
    protected override void DisableBullet()
    {
        base.DisableBullet();

        myTransform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = GetComponent<Transform>();
    }
}
