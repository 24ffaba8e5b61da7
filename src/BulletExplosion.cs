/*
 * A frame after enabling, it looks in a 0.5-unit sphere for a DamageReciever of another team to
 * treat as the direct hit. It then explodes at its own position, and the wait means a SetBullet
 * call made right after spawning has already set TeamId and layerMask.
 */
using System.Collections;
using UnityEngine;

public class BulletExplosion : Bullet{

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = GetComponent<Transform>();
    }

    private void OnEnable()
    {
        StartCoroutine(Hit());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Hit()
    {
        yield return null;
        Collider insideHitCollider = null;
        Collider[] colliders = null;
        colliders = Physics.OverlapSphere(transform.position, 0.5f, layerMask);

        foreach(Collider col in colliders)
        {
            DamageReciever dr = col.GetComponent<DamageReciever>();
            if (dr != null && dr.TeamId != TeamId)
            {
                insideHitCollider = col;
                break;
            }
        }

        Explode(insideHitCollider, myTransform.position, Quaternion.identity, true);
    }

}
