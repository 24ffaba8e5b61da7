/*
 * Hitscan bullet. A frame after enabling, BulletFastHit resolves the whole shot with one raycast.
 * A visual-only fakeBullet child then moves forward at a fixed 300 units per second until it has
 * covered the hit distance, and a trail transform can be jittered along the way. After that it
 * hides the fake bullet, waits the trail's lifetime so the trail can fade, resets rotation and
 * recycles itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class BulletFast : Bullet {
    public float curveStep = 2,
                    curvePower = 0.2f; 

    public bool     rotateTrail;
    public bool     curveTrail2d;
    public float    rotateTrailSpeed;

    [Space(20)]
    public Transform fakeBullet;
    public TrailRenderer myTrailRenderer;
    public Transform trailTransform;

    /// <summary>
    /// Fixed visual speed, independent of bulletSpeed; it only sets how long the fake bullet takes
    /// to cover hitDistance.
    /// </summary>
    private float fakeBuletSpeed = 300;

    private bool makeCurveTrail;

    /// <summary>
    /// trDistrtDist is the distance since the last trail jitter; it starts at -1, so the first
    /// jitter waits slightly longer than curveStep.
    /// </summary>
    private float 
                    travelledDistance,
                    waitBeforeDestroyTime,
                    maxWaitBeforeDestroyTime,

                    trDistrtDist;

    private Vector3
        fakeBuletSpeedVector;

    private Renderer myRenderer;

    private Coroutine shootCor;

    private void OnEnable()
    {
        shootCor = StartCoroutine(Shoot());

        fakeBullet.localPosition = new Vector3(0, 0, 1);

        if (myRenderer != null)
            myRenderer.enabled = true;

        travelledDistance = 0;

        if (myTrailRenderer != null)
            myTrailRenderer.Clear();
    }

    private void OnDisable()
    {
        if (shootCor != null)
            StopCoroutine(shootCor);
        StopAllCoroutines();
    }

    IEnumerator Shoot()
    {
        yield return null;

        BulletFastHit();
        trDistrtDist = -1;

        if (makeCurveTrail)
        {
            trailTransform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 90f));
        }

        // Adds the first frame's travel before the loop, so a hit within one frame's travel never
        // enters the loop.
        travelledDistance +=  Time.deltaTime * fakeBuletSpeed;

        while (travelledDistance < hitDistance)
        {
            fakeBullet.localPosition += fakeBuletSpeedVector * Time.deltaTime;

            travelledDistance += Time.deltaTime * fakeBuletSpeed;

            if (makeCurveTrail)
            {
                if (trDistrtDist > curveStep)
                {
                    trDistrtDist = 0;

                    // curveTrail2d takes precedence over rotateTrail; with neither set, the trail
                    // is only shifted sideways along x.
                    if (curveTrail2d)
                    {
                        trailTransform.localPosition = new Vector3(Random.Range(-curvePower, curvePower), Random.Range(-curvePower, curvePower), 0);
                    }
                    else if (rotateTrail)
                    {
                        fakeBullet.Rotate(0, 0, rotateTrailSpeed);
                        // The offset is always positive and the fake bullet keeps rotating, so the
                        // trail winds around the path instead of jumping from side to side.
                        trailTransform.localPosition = new Vector3(Random.Range(curvePower * 0.75f, curvePower), 0, 0);
                    }
                    else
                    {
                        trailTransform.localPosition = new Vector3(Random.Range(-curvePower, curvePower), 0, 0);
                    }
                }
                trDistrtDist += Time.deltaTime * fakeBuletSpeed;
            }

            yield return null;
        }

        if (myRenderer != null)
            myRenderer.enabled = false;

        waitBeforeDestroyTime = 0;
        while (waitBeforeDestroyTime < maxWaitBeforeDestroyTime)
        {
            waitBeforeDestroyTime += Time.deltaTime;
            yield return null;
        }

        myTransform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }

    protected virtual void BulletFastHit()
    {
        // Falloff with effectiveDistance 20: a hit at 10 gives 1, at 30 gives 0.2 + 0.8 × 10/20 =
        // 0.6, and beyond 40 it gives 0.2. The formula is continuous at 20 and at 40.
        if (Physics.Raycast(myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask))
        {
            hitDistance = rcHit.distance;
            if (effectiveDistance > 0)
            {
                if (hitDistance < effectiveDistance)
                {
                    damageReduceDistance = 1;
                }
                else if (hitDistance > effectiveDistance * 2)
                {
                    damageReduceDistance = 0.2f;
                }
                else
                {
                    damageReduceDistance = 0.2f + 0.8f * ((effectiveDistance * 2 - hitDistance) / effectiveDistance);
                }
            }
            else
            {
                damageReduceDistance = 1;
            }

            // The hit effect is chosen and spawned along the surface normal even when the target
            // refuses the damage.
            SetDamage(rcHit.collider, myTransform.position, rcHit.point, damageReduceDistance, false, false, false);
            GetHitEffect(rcHit.collider);
            SpawnHitEffect(rcHit.point, rcHit.normal);
        }
        else
        {
            // On a miss, the fake bullet travels the full shootDistance.
            hitDistance = shootDistance;
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        if (myTrailRenderer == null)
            myTrailRenderer = fakeBullet.GetComponentInChildren<TrailRenderer>();
        myRenderer = fakeBullet.GetComponent<Renderer>();

        // Waiting the trail's time lets the trail finish fading before the object is recycled;
        // with no trail, recycling happens at once.
        if (myTrailRenderer != null)
            maxWaitBeforeDestroyTime = myTrailRenderer.time;
        else
            maxWaitBeforeDestroyTime = 0;

        fakeBuletSpeedVector = new Vector3(0, 0, fakeBuletSpeed);

        makeCurveTrail = trailTransform != null;
    }
}
