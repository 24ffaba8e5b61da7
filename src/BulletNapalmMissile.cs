/*
 * A homing missile whose explosion sets fire to an area. The blast spawns an effect and burns
 * every collider in explosionRadius once. If destroyWithDelay is set, the missile is hidden and
 * keeps burning the same area every burnEverySec until maxBurnTime, then recycles; otherwise it
 * recycles at once.
 */
using UnityEngine;
using System.Collections;

public class BulletNapalmMissile : BulletHomingMissile 
{
	public float maxBurnTime;
	public float burnEverySec;

	float totalBurnTime;
	float burnTime;
	Collider[] colliders;
	

	public override void Explode (Collider _directHitCol, Vector3 _explosionPos, Quaternion _explosionRot, bool _disableAfterExplosion)
	{
		// The given collider and position are ignored; effect and burn are centred on the
		// missile's current transform.
		hitEffectPrefab.Spawn (myTransform.position, myTransform.rotation);
        Burn ();
        DisableBullet();
    }

	void Burn() {
		colliders = null;
		colliders = Physics.OverlapSphere (transform.position, explosionRadius, layerMaskHittable);
		int hits = 0;
		foreach (Collider c in colliders) {
			// Damage falls linearly with the root's distance from the centre and is clamped at 0.
			damageReduceDist = 1 - Vector3.Distance (c.transform.root.position, myTransform.position) / explosionRadius;
			damageReduceDist = Mathf.Max (0, damageReduceDist);
			SetDamage(c, c.transform.position, myTransform.position, damageReduceDist, false);
			hits++;
            // The loop breaks once the count exceeds maxHitCount, so up to maxHitCount+1 colliders
            // burn per tick.
            if(hits > maxHitCount)
                break;
        }
	}

	protected override void DisableBullet ()
	{
		// Clearing start halts Update, so the missile stays where it exploded while burning.
		start = false;

		if(destroyWithDelay)
			StartCoroutine(BurnBeforeDestroy());
		else
		{
			myTransform.rotation = Quaternion.identity;
			gameObject.Recycle();
		}
	}

	protected IEnumerator BurnBeforeDestroy()
	{
		if(myRenderer != null) myRenderer.enabled = false;
		myCollider.enabled = false;
		if(myParticleSystem != null)emission.enabled = false;

		totalBurnTime = 0;
		burnTime = 0;
		while(totalBurnTime < maxBurnTime)
		{
			// Repeat burns come after the initial blast: with burnEverySec 1 and maxBurnTime 3,
			// two more burns happen, at about 1 s and 2 s.
			if(burnTime > burnEverySec)
			{
				Burn();
				burnTime = 0;
			}
			burnTime += Time.deltaTime;
			totalBurnTime += Time.deltaTime;
			yield return null;
		}
		
		myTransform.rotation = Quaternion.identity;
		gameObject.Recycle();
	}
}
