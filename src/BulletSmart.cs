/*
 * Adds homing to the straight-flying pooled bullet. One frame after enabling, it locks onto the
 * nearest character within shootDistance. With lockAngle above zero, the target must also lie
 * inside that cone and be hit first by a sight ray. Each Update aims at a lead point ahead of the
 * target, estimated from its last frame of movement, and turns toward it with a Slerp scaled by
 * homingSensitivity. It then moves forward and counts distance the same way the base bullet does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletSmart : BulletSlow
{
    public float homingSensitivity;

    public bool heightCorrected;

    public float lockAngle;

    bool changeDirectionCooldown;

    private Transform LockOnTarget;

    private Transform target;

    private Quaternion rotation;

    private Vector3 oneFrameAgo;

    private Vector3 targetPositionCorrected;

    private Vector3 targetSpeed;

    private Vector3 rayDirection;

    private float distanceToTarget;

    private float shellTimeToTarget;

    private float distance;

    private float damageReduceDist;

    private float targetDistance;

    private Collider[] colliders;

    private int maxHits;

    private int hits;

    private RaycastHit hit;

    /// <summary>
    /// Layers the sight ray can hit; a target counts as visible only when the first collider hit on
    /// these layers belongs to it.
    /// </summary>
    private int hittableLayerMask = 0x5800;

    /// <summary>
    /// Reused list, cleared at the start of each advanced search.
    /// </summary>
    private List<SearchableCharacter> scTemp = new List<SearchableCharacter>();

    private void OnEnable()
    {
        // Dropping the old lock keeps a reused bullet from steering at its previous target before
        // the new search runs.
        LockOnTarget = null;
        start = true;
        collided = false;

        if (destroyWithDelay)
        {
            if(myRenderer != null)
                myRenderer.enabled = true;

                myCollider.enabled = true;

            if (myParticleSystem != null)
                emission.enabled = true;
        }

        // A zero sensitivity means no homing, so no search is started.
        if (homingSensitivity != 0)
            StartCoroutine(WaitForLock());
    }

    IEnumerator WaitForLock()
    {
        // The search runs one frame after enabling, from the bullet's position and facing at that
        // time.
        yield return null;
        LockOnTarget = (lockAngle <= 0) ? FindNewTarget() : FindNewTargetAdvanced();
        // The first lead is measured from where the target stands now, not from a stale position.
        if (LockOnTarget != null)
            oneFrameAgo = LockOnTarget.position;
    }




    private void Update()
    {
        if (!start)
            return;

        if (LockOnTarget != null)
        {
            // targetSpeed is the target's movement over one frame, not per second.
            targetSpeed = LockOnTarget.position - oneFrameAgo;
            oneFrameAgo = LockOnTarget.position;
            distanceToTarget = Vector3.Distance(LockOnTarget.position, myTransform.position);
            shellTimeToTarget = distanceToTarget / bulletSpeed;
            // Lead equals per-frame movement times the frames the shell needs, times 3; e.g. 20
            // units at speed 40 is 0.5 s, or 25 frames at 0.02 s, so a target moving 0.1 per frame
            // is led by 7.5 units.
            targetPositionCorrected = LockOnTarget.position + targetSpeed * (shellTimeToTarget / Time.deltaTime) * 3;

            if (heightCorrected)
                targetPositionCorrected.y = 3 * LockOnTarget.position.y - 2 * myTransform.position.y;

            this.relativePos = targetPositionCorrected - myTransform.position;     
            rotation = Quaternion.LookRotation(relativePos);   

            // The Slerp fraction is homingSensitivity*dt; e.g. 5 at 0.02 s turns 10% of the
            // remaining angle each frame.
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rotation, homingSensitivity * Time.deltaTime);
        }

        myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);

        travelledDistance += Time.deltaTime * bulletSpeed;

        if (travelledDistance > shootDistance)
            DisableBullet();
    }





    private Transform FindNewTarget()
    {
        // Starting from shootDistance means only characters strictly closer qualify; if none do,
        // the result is null.
        targetDistance = shootDistance;
        target = null;

        foreach (SearchableCharacter searchableCharacter in CharacterStats.searhableCharacters)
        {
            // Skips its own transform and any character whose scTeamId equals playerId.
            if (searchableCharacter.scTransform != this.transform && searchableCharacter.scTeamId != playerId)
            {
                distance = Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position);
                if (distance < targetDistance)
                {
                    targetDistance = distance;
                    target = searchableCharacter.scTransform;
                }
            }
        }

        return targetDistance < shootDistance ? target : null;
    }

    private Transform FindNewTargetAdvanced()
    {
        targetDistance = shootDistance;
        target = null;
        scTemp.Clear();

        foreach (SearchableCharacter searchableCharacter in CharacterStats.searhableCharacters)
        {
            // A character is kept only if every filter passes: not itself, different id, within
            // shootDistance, within lockAngle of forward, and in sight.
            if (searchableCharacter.scTransform != this.transform && searchableCharacter.scTeamId != playerId && Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position) <= shootDistance && Mathf.Abs(Vector3.Angle(myTransform.forward, searchableCharacter.scTransform.position - myTransform.position)) <= lockAngle && CanSeeTarget(searchableCharacter.scTransform) )
            {
                scTemp.Add(searchableCharacter);
            }     

        }

        if (scTemp.Count == 0)
        {
            return null;
        }

        foreach (SearchableCharacter searchableCharacter in scTemp)
        {
            distance = Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position);

            if (distance < targetDistance)
            {
                targetDistance = distance;
                target = searchableCharacter.scTransform;
            }
        }

        return target;
    }

    private bool CanSeeTarget(Transform targetTransform)
    {
        rayDirection = targetTransform.position - myTransform.position;

        // The sight ray is 50 units long whatever shootDistance is, so a target beyond 50 units,
        // or behind another collider on these layers, is not seen.
        return Physics.Raycast(myTransform.position, rayDirection, out hit, 50, hittableLayerMask) && hit.transform == targetTransform;
    }


    /// <summary>
    /// Returns the absolute angle between world forward and vec2 - vec1.
    /// </summary>
    private float AngleBetweenVectors(Vector3 vec1, Vector3 vec2)
    {
        return Mathf.Abs(Vector3.Angle(Vector3.forward, vec2 - vec1));
    }
}
