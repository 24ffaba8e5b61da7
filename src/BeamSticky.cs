/*
 * Runs a curved beam that sticks to the character closest to its aim within lockAngle. Each enable
 * starts StickyBeam, which for maxLifeTime keeps or drops the current target, searches again every
 * searchEverySeconds, deals damage at intervals and moves hitEffectStatic onto the target. The
 * LineRenderer is drawn as an arc from this transform to hitEffectStatic, bent around
 * centerTransform. The sign of damage decides which side the beam acts on: FindComponents sets
 * layerMask from it and FindNewTargetAdvanced filters teams by it. At the end the coroutine
 * collapses the line and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeamSticky : Bullet
{
    #region  myVariables

    public float maxLifeTime = 2.0f;
    public float hetEverySeconds = .2f;
    public float searchEverySeconds = .25f;
    public float lockAngle = 30f;

    public Transform target;
    public Transform centerTransform;
    public LineRenderer lineRenderer;
    public int segmentsCount;
    public Transform hitEffectStatic;

    private Vector3 relCenter;
    private Vector3 aimRelCenter;
    private Vector3 targetDirection;

    private Vector3 theArc = new Vector3(0f, 0f, 0f);
    private Vector3 center = new Vector3(0f, 0f, 0f);

    private float step;
    private float targetAngle;
    private float distance;
    private float angle;
    private float timeSpan;
    private float searchTargetTime;
    private float hitCoolDownTime;
    private float lifetime;
    /// <summary>
    /// x and index are the loop cursors for drawing the arc.
    /// </summary>
    private float x = -0.125f;

    private int index = -1;

    private Transform parentTransform;
    private Transform rootTransform;

    protected int hittableLayerMask = 1 << 11 | 1 << 12 | 1 << 14;

    private RaycastHit hit;

    protected List<SearchableCharacter> scTemp = new List<SearchableCharacter>();
    #endregion

    #region methods

    protected override void FindComponents()
    {
        base.FindComponents();
        // Spacing of the Slerp parameters. segmentsCount 5 gives 0.25, so the points sit at 0,
        // 0.25, 0.5, 0.75 and 1.
        step = 1f / (segmentsCount - 1);
        lineRenderer.positionCount = segmentsCount;

        myTransform = transform;
        parentTransform = myTransform.parent;
        rootTransform = myTransform.root;

        // Zero or positive damage aims at enemies; negative damage switches to allies.
        layerMask = damage >= 0 ? layerMaskEnemy : layerMaskAlly;
    }

    private void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(StickyBeam());
    }

    private IEnumerator StickyBeam()
    {
        lifetime = 0;
        // Starting at half the interval makes the first damage tick come after hetEverySeconds /
        // 2.
        hitCoolDownTime = hetEverySeconds / 2f;
        ReloadLineRenderer();

        while (lifetime < maxLifeTime)
        {
            if (target != null)
            {
                targetDirection = target.position - myTransform.position;
                // A target that leaves the lockAngle cone is released at once instead of waiting
                // for the next search.
                if (Mathf.Abs(Vector3.Angle(parentTransform.forward, targetDirection)) > lockAngle)
                {
                    target = null;
                }
            }

            if (lockAngle > 0f)
            {
                if (searchTargetTime > searchEverySeconds)
                {
                    target = FindNewTargetAdvanced();
                    searchTargetTime = 0f;
                }
            }

            if (hitCoolDownTime > hetEverySeconds)
            {
                // The ray follows targetDirection as computed at the top of the frame and passes
                // the first collider it reaches on layerMask to SetDamage.
                if (target != null && Physics.Raycast(myTransform.position, targetDirection, out hit, shootDistance, layerMask))
                {
                    SetDamage(hit.collider, hit.point, hit.point);
                }
                hitCoolDownTime = 0f;
            }

            if (hitEffectStatic != null)
            {
                if (target != null)
                {
                    hitEffectStatic.position = target.position;
                }
                else
                {
                    hitEffectStatic.localPosition = Vector3.zero;
                }
            }

            #region rendering
            // The arc is drawn only when hitEffectStatic exists, because its position is the arc's
            // end.
            if (hitEffectStatic != null)
            {
                center = centerTransform.position;
                relCenter = myTransform.position - center;
                // Both ends are taken relative to centerTransform, so Slerp bends the line around
                // that point instead of drawing it straight.
                aimRelCenter = hitEffectStatic.position - center;

                x = -step;

                index = -1;
                // index runs from 0 to segmentsCount - 1 while x runs from 0 to 1, filling every
                // point.
                while (index < segmentsCount - 1)
                {
                    x += step;
                    index++;
                    theArc = Vector3.Slerp(relCenter, aimRelCenter, x);
                    lineRenderer.SetPosition(index, theArc + center);
                }
            }
            #endregion

            timeSpan = Time.deltaTime;
            searchTargetTime += timeSpan;
            hitCoolDownTime += timeSpan;
            lifetime += timeSpan;

            yield return null;
        }

        if (hitEffectStatic != null)
        {
            hitEffectStatic.localPosition = Vector3.zero;
        }
        ReloadLineRenderer();
        gameObject.SetActive(false);
    }

    private void ReloadLineRenderer()
    {
        Vector3 myPos = myTransform.position;
        // Moves points 0 through segmentsCount - 2 onto the current position, so the beam shows no
        // length.
        for(int i = 0; i < segmentsCount - 1; i++)
        {
            lineRenderer.SetPosition(i, myPos);
        }
    }

    protected Transform FindNewTargetAdvanced()
    {
        // The best angle starts at lockAngle, so only candidates strictly inside the cone can be
        // chosen.
        targetAngle = lockAngle;
        target = null;
        scTemp.Clear();

        foreach (SearchableCharacter newTarget in CharacterStats.searhableCharacters)
        {
            // Skips the root of this beam's own hierarchy.
            if (newTarget.scTransform == rootTransform)
            {
                continue;
            }

            // Positive damage excludes teammates; zero or negative damage keeps only teammates.
            if (damage > 0f)
            {
                if (newTarget.scTeamId == teamId)
                {
                    continue;
                }
            }
            else
            {
                if (newTarget.scTeamId != teamId)
                {
                    continue;
                }
            }

            if (Vector3.Distance(newTarget.scTransform.position, myTransform.position) > shootDistance + 1f)
            {
                continue;
            }

            if (Mathf.Abs(Vector3.Angle(parentTransform.forward, newTarget.scTransform.position - myTransform.position)) > lockAngle)
            {
                continue;
            }

            if(!CanSeeTarget(newTarget.scTransform))
            {
                continue;
            }

            scTemp.Add(newTarget);
        }

        if(scTemp.Count == 0)
        {
            return null;
        }

        // Chooses the candidate closest to the parent's forward, not the nearest by distance.
        foreach(SearchableCharacter sc in scTemp)
        {
            angle = Mathf.Abs(Vector3.Angle(parentTransform.forward, sc.scTransform.position - myTransform.position));
            if(angle < targetAngle)
            {
                targetAngle = angle;
                target = sc.scTransform;
            }
        }

        return target;

    }

    protected bool CanSeeTarget(Transform targetTransform)
    {
        Vector3 direction = targetTransform.position - myTransform.position;

        // True only when the first hit on hittableLayerMask reports exactly targetTransform.
        if (Physics.Raycast(myTransform.position, direction, out hit, shootDistance + 1f, hittableLayerMask))
        {
            if (hit.transform == targetTransform)
            {
                return true;
            }
        }

        return false;
    }
    #endregion
}
