/*
 * Hitscan variant that explodes at the ray's hit point instead of dealing direct damage;
 * BulletFast's fake-bullet animation and recycling are unchanged.
 */
using UnityEngine;

public class BulletFastExplosive : BulletFast
{
    [Space(10)]
    public bool detonateOnlyWithUnhittable;
    public bool explosionLookUp;

    protected override void BulletFastHit()
    {
        // With detonateOnlyWithUnhittable, the ray uses layerMaskUnhittable, so it passes through
        // anything outside that mask.
        if (Physics.Raycast(myTransform.position, myTransform.forward, out rcHit, shootDistance,  !detonateOnlyWithUnhittable? layerMask : layerMaskUnhittable))
        {
            hitDistance = rcHit.distance;
            // The blast effect faces along the surface normal unless explosionLookUp is set, which
            // uses identity instead.
            Explode(rcHit.collider, rcHit.point, !explosionLookUp ? Quaternion.LookRotation(rcHit.normal):Quaternion.identity, true);
        }
        else
        {
            hitDistance = shootDistance;
        }
    }
}
