/*
 * Fires a short lightning beam that can lock onto a nearby character. On enable, the Lightning
 * coroutine runs for maxLifeTime; each frame it aims the transform, raycasts forward, deals damage
 * on an interval and places a static impact effect at the hit distance. Every
 * renderLightningEverySec it redraws one LineRenderer from lineRenderers in turn, so earlier bolts
 * stay visible beside the newest. When lockAngle is positive, it periodically calls
 * FindNewTargetAdvanced, which keeps only characters that CanSeeTarget reports as visible and
 * returns the nearest. The aiming step then turns the beam toward that target while it stays
 * within lockAngle of the parent's forward.
 */
using Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeamLightning : Bullet
{
    #region variables
    public float maxLifeTime = 0.3f;
    public float hetEverySeconds = .2f;
    public float renderLightningEverySec = .2f;
    public float searchTargetEverySec = 0.25f;
    public float lockAngle;

    private int curRendLrNum;
    private float lifetime;
    private float hitCoolDownTime;
    private float renderLightningTime;
    private float searchTargetTime;
    private float timeSpan;
    private float distance;
    private float targetDistance;
    private LineRenderer lineRenderer;
    private RaycastHit hit;
    private Transform target;
    private Transform lightningTarget;
    private Transform parentTransform;
    private Vector3 endPoint;
    private Quaternion rotation;

    /// <summary>
    /// Layers the visibility ray in CanSeeTarget may stop on. This mask is separate from layerMask,
    /// which the damage ray uses.
    /// </summary>
    protected int hittableLayerMask = 1 << 11 | 1 << 12 | 1 << 14;

    /// <summary>
    /// Number of points in each bolt, counting the start point at index 0 and the end point.
    /// </summary>
    public int numberOfSegments = 12;
    /// <summary>
    /// Maximum random jitter added to each inner point on x and y.
    /// </summary>
    public float Randomness = 0.01f;
    /// <summary>
    /// Scales the random bend of each bolt; see RenderLightning.
    /// </summary>
    public float Radius = 10.0f;
    public LineRenderer[] lineRenderers;
    public Color startColor = Color.white;
    public Color endColor = Color.white;

    public Transform hitEffectStatic;

    protected List<SearchableCharacter> scTemp = new List<SearchableCharacter>();
    #endregion

    #region methods
    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = transform;
        parentTransform = myTransform.parent;
        for (int i = 0; i < lineRenderers.Length; i++)
        {
            lineRenderer = lineRenderers[i];
            // Local space lets RenderLightning place points along the beam's own z axis.
            lineRenderer.useWorldSpace = false;
            lineRenderer.startColor = startColor;
            lineRenderer.endColor = endColor;
        }
    }

    private void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(Lightning());
    }

    private IEnumerator Lightning()
    {
        lifetime = 0;
        hitCoolDownTime = 0;
        renderLightningTime = 0;
        curRendLrNum = 0;

        while (lifetime < maxLifeTime)
        {
            if (lightningTarget != null)
            {
                // A target outside lockAngle of the parent's forward is not followed that frame,
                // and the beam points along the parent's forward. The target itself is kept, so
                // the beam swings back if it re-enters the cone.
                if (Mathf.Abs(Vector3.Angle(parentTransform.forward, lightningTarget.position - myTransform.position)) > lockAngle)
                {
                    myTransform.localRotation = Quaternion.identity;
                }
                else
                {
                    myTransform.rotation = Quaternion.LookRotation(lightningTarget.position - myTransform.position);
                }
            }
            else
            {
                myTransform.localRotation = Quaternion.identity;
            }

            if (Physics.Raycast(myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask))
            {
                // hitDistance is used below to place the static effect and the end of the bolt.
                hitDistance = rcHit.distance;

                if (hitCoolDownTime > hetEverySeconds)
                {
                    SetDamage(rcHit.collider, myTransform.position, rcHit.point);
                    if (hitEffect != null)
                    {
                        rotation = Quaternion.LookRotation(rcHit.normal);
                        hitEffect.Spawn(rcHit.point, rotation);
                    }
                    hitCoolDownTime = 0f;
                }
            }
            else
            {
                hitDistance = shootDistance;
            }

            if (hitEffectStatic != null)
            {
                hitEffectStatic.localPosition = new Vector3(0f, 0f, hitDistance);
            }
            // renderLightningTime starts at zero, so the first bolt appears only after
            // renderLightningEverySec. curRendLrNum wraps around, so the renderers are reused
            // round-robin.
            if (renderLightningTime > renderLightningEverySec)
            {
                RenderLightning(lineRenderers[curRendLrNum], hitDistance);
                curRendLrNum++;
                if (curRendLrNum >= lineRenderers.Length)
                {
                    curRendLrNum = 0;
                }
                renderLightningTime = 0f;
            }

            if (lockAngle > 0f)
            {
                // searchTargetTime is not reset in Lightning, so it carries over from the previous
                // firing; lightningTarget also persists between firings.
                if (searchTargetTime > searchTargetEverySec)
                {
                    lightningTarget = FindNewTargetAdvanced();
                    searchTargetTime = 0f;
                }
            }

            // A single deltaTime sample feeds all four timers, so they advance together.
            timeSpan = Time.deltaTime;
            renderLightningTime += timeSpan;
            searchTargetTime += timeSpan;
            hitCoolDownTime += timeSpan;
            lifetime += timeSpan;

            yield return null;
        }

        transform.gameObject.SetActive(false);
    }

    private void RenderLightning(LineRenderer lr, float dist)
    {
        // One random offset per bolt sets the direction and size of its bend, and every point of
        // that bolt uses it.
        Vector2 randomValue = Random.insideUnitCircle * Radius;

        lr.positionCount = numberOfSegments;
        for (int i = 1; i < numberOfSegments - 1; i++)
        {
            // A zero distance is replaced with 1 so the divisions below are defined.
            dist = dist != 0 ? dist : 1;
            float z = i * dist / (this.numberOfSegments - 1.0f);
            // This is the parabola rand.x * z * (dist - z) / (2 * dist), which is zero at both
            // ends and largest mid-beam. With dist 8 and rand.x 4, z = 4 gives 4 * 4 * 4 / 16 = 4.
            float x = -randomValue.x * z * z / (2.0f * dist) + z * randomValue.x / 2.0f;
            float y = -randomValue.y * z * z / (2.0f * dist) + z * randomValue.y / 2.0f;

            // Index 0 is not touched here. The loop fills only the inner points, and the line
            // below pins the last point on the beam axis at dist.
            lr.SetPosition(i, new Vector3(x + Random.Range(Randomness, -Randomness), y + Random.Range(Randomness, -Randomness), z));
        }
        lr.SetPosition(numberOfSegments - 1, new Vector3(0f, 0f, dist));
    }

    protected Transform FindNewTargetAdvanced()
    {
        // The best distance starts at shootDistance, so only candidates strictly closer than
        // shootDistance can win, even though the filter admits up to shootDistance + 1.
        targetDistance = shootDistance;
        target = null;
        scTemp.Clear();

        foreach (SearchableCharacter newTarget in CharacterStats.searhableCharacters)
        {
            // Skips this object's own transform, characters whose scTeamId equals playerId, and
            // anything out of range.
            if (newTarget.scTransform == transform || newTarget.scTeamId == playerId || Vector3.Distance(newTarget.scTransform.position, myTransform.position) > shootDistance + 1f)
            {
                continue;
            }

            if (Mathf.Abs(Vector3.Angle(parentTransform.forward, newTarget.scTransform.position - myTransform.position)) > lockAngle)
            {
                continue;
            }

            if (!CanSeeTarget(newTarget.scTransform))
            {
                continue;
            }

            scTemp.Add(newTarget);
        }

        // A null result leaves Lightning with no target, so the beam points along the parent's
        // forward.
        if (scTemp.Count == 0)
        {
            return null;
        }

        foreach (SearchableCharacter sc in scTemp)
        {
            distance = Vector3.Distance(sc.scTransform.position, myTransform.position);
            if (distance < targetDistance)
            {
                targetDistance = distance;
                target = sc.scTransform;
            }
        }

        return target;

    }

    protected bool CanSeeTarget(Transform targetTransform)
    {
        Vector3 direction = targetTransform.position - myTransform.position;

        // Returns true only when the first hit on hittableLayerMask along the line reports exactly
        // targetTransform. Anything in between, or a hit reported on a different transform, blocks
        // the lock.
        if (Physics.Raycast(myTransform.position, direction, out hit, shootDistance + 1f, hittableLayerMask))
        {
            if (hit.transform == targetTransform)
            {
                return true;
            }
        }

        return false;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    #endregion
}
