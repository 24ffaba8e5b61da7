/*
 * Drives a pooled laser beam through a timed sequence each time its object is enabled. OnEnable
 * restarts the Shoot coroutine, which traces the beam with raycasts while it warms up, then widens
 * it, then deals periodic damage until maxLifeTime, and finally deactivates the object. Every
 * frame, the LineRenderer end point (index 1) is moved along local z to the raycast hit distance.
 * When rotateAngle is positive, Shoot starts one of two rotation coroutines that turn the same
 * transform while it keeps casting, so the beam sweeps or jitters across targets. OnDisable stops
 * every coroutine, the rotation included.
 */
using Photon;
using System.Collections;
using UnityEngine;

public class BeamLaser : Bullet
{
    /// <summary>
    /// Width the beam reaches at the end of the warm-up ramp.
    /// </summary>
    public float maxBeamPower = 0.30f;
    public float warmUpLifetime = 0.40f;
    public float maxLifeTime = 1.00f;
    /// <summary>
    /// Minimum seconds between damage ticks during the strike phase.
    /// </summary>
    public float hetEverySeconds = 0.2f;
    /// <summary>
    /// Degrees. For RotateBeam it is half the sweep range; for RotateBeamRandom it bounds each
    /// random axis.
    /// </summary>
    public float rotateAngle;
    public bool randomRotation;
    public Transform hitEffectStatic;
    private float beamPower = 0.1f;

    private float lifetime;
    private float rotateLifetime;
    private float coeff;
    private float hitCoolDownTime;
    private LineRenderer lr;
    private Quaternion rotation;
    private Transform hittedObject;
    private string hittedObjectName;
    private float randomLifeTime;

    protected void Start()
    {
        if (hitEffectPrefab != null)
        {
            // Pools ten copies of the impact prefab so that Spawn in the strike phase reuses
            // instances.
            hitEffectPrefab.CreatePool(10);
            hitEffect = hitEffectPrefab;
        }
    }

    private void OnEnable()
    {
        StopAllCoroutines();
        // Turn rate in degrees per second that carries the beam from -rotateAngle to +rotateAngle
        // in maxLifeTime. For rotateAngle 30 and maxLifeTime 1 it is 60.
        coeff = rotateAngle * 2 / maxLifeTime;
        StartCoroutine(Shoot());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator RotateBeam()
    {
        rotateLifetime = 0;
        myTransform.localEulerAngles = new Vector3(0, -rotateAngle, 0);
        // Times itself from the moment Shoot starts it, so it can still be running when Shoot
        // deactivates the object and OnDisable stops it.
        while (rotateLifetime < maxLifeTime)
        {
            myTransform.Rotate(Vector3.up, Time.deltaTime * coeff, Space.World);
            rotateLifetime += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator RotateBeamRandom()
    {
        rotateLifetime = 0;
        randomLifeTime = 0;
        Vector3 targetRot = Vector3.zero;

        while (rotateLifetime < maxLifeTime)
        {
            // A new random orientation is picked roughly every 0.1 seconds, and the same angles
            // are reapplied between picks, so the beam snaps rather than turning smoothly. Until
            // the first pick the beam points straight ahead.
            if (randomLifeTime > 0.1f)
            {
                randomLifeTime = 0f;
                targetRot = new Vector3(
                    Random.Range(-rotateAngle, rotateAngle), 
                    Random.Range(-rotateAngle, rotateAngle), 
                    Random.Range(-rotateAngle, rotateAngle));
            }
            myTransform.localEulerAngles = targetRot;
            randomLifeTime += Time.deltaTime;
            rotateLifetime += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator Shoot()
    {
        lifetime = 0;
        hitCoolDownTime = 0f;
        beamPower = 0.1f;
        lr.startWidth = beamPower;
        lr.endWidth = beamPower;
        if (hitEffectStatic != null)
        {
            hitEffectStatic.gameObject.SetActive(false);
        }
        myTransform.localEulerAngles = new Vector3(0, -rotateAngle, 0);

        // For the first three quarters of the warm-up the beam keeps its thin starting width, and
        // only its length follows the raycast.
        while (lifetime < warmUpLifetime * 0.75f)
        {
            if (Physics.Raycast(myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask))
            {
                lr.SetPosition(1, new Vector3(0, 0, rcHit.distance));
            }
            lifetime += Time.deltaTime;
            yield return null;
        }

        if(camShakeCoeff > 0f) {
            ShakeCamera();
        }

        #region warmUp
        if (rotateAngle > 0f)
        {
            if (randomRotation)
            {
                StartCoroutine(RotateBeamRandom());
            }
            else
            {
                StartCoroutine(RotateBeam());
            }

        }

        while (lifetime < warmUpLifetime)
        {
            // Linear ramp from 0 to maxBeamPower over the last quarter of the warm-up. With
            // warmUpLifetime 0.4 and maxBeamPower 0.3, lifetime 0.35 gives (0.35 - 0.3) / 0.1 *
            // 0.3 = 0.15.
            beamPower = (lifetime - warmUpLifetime * 0.75f) / (warmUpLifetime * 0.25f) * maxBeamPower;
            lr.startWidth = beamPower;
            lr.endWidth = beamPower;

            if (Physics.Raycast(myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask))
            {
                lr.SetPosition(1, new Vector3(0, 0, rcHit.distance));
            }
            lifetime += Time.deltaTime;
            yield return null;
        }
        #endregion

        #region strick
        if (hitEffectStatic != null)
        {
            hitEffectStatic.gameObject.SetActive(true);
        }
        while (lifetime < maxLifeTime)
        {

            if(Physics.Raycast(myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask))
            {
                lr.SetPosition(1,new Vector3(0,0,rcHit.distance));

                if(hitEffectStatic != null)
                {
                    hitEffectStatic.localPosition = new Vector3(0, 0,rcHit.distance);
                }

                   // hitCoolDownTime only advances in the strike loop, starting from the zero set
                   // above. So the first damage tick comes hetEverySeconds into the strike phase,
                   // and ticks repeat each interval while the ray stays on a collider.
                   if(hitCoolDownTime > hetEverySeconds)
                    {
                        SetDamage(rcHit.collider, myTransform.position, rcHit.point, 1f, false);
                        rotation = Quaternion.LookRotation(rcHit.normal);
                        if(hitEffect != null)
                        {
                            hitEffect.Spawn(rcHit.point,rotation);
                        }
                        hitCoolDownTime = 0f;
                    }
            }
            else
            {
                // When nothing is hit, the beam and its static effect extend to the full
                // shootDistance.
                lr.SetPosition(1, new Vector3(0, 0, shootDistance));

                if (hitEffectStatic != null)
                {
                    hitEffectStatic.localPosition = new Vector3(0,0,shootDistance);
                }
            }
            hitCoolDownTime += Time.deltaTime;
            lifetime += Time.deltaTime;
            yield return null;
        }
        #endregion

        // Deactivating runs OnDisable, which also stops the rotation coroutine.
        transform.gameObject.SetActive(false);
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        // Caches the transform and the LineRenderer that Shoot writes to.
        myTransform = GetComponent<Transform>();
        lr = GetComponent<LineRenderer>();
    }
}
