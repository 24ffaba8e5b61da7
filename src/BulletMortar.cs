/*
 * A delayed artillery strike. A targeting marker shrinks over maxLifeTime, then the shell explodes
 * at hitPlace. The explosion point is snapped to ground found by a downward raycast, or else to
 * the nearest NavMesh spot. The directly hit collider takes full damage, nearby colliders take
 * damage that falls off with distance, and the object is reset and recycled.
 */
using UnityEngine;
using System.Collections;

public class BulletMortar : Bullet 
{
	public float maxLifeTime = 3f;
	float lifetime;
	Collider[] colliders;
	int hits, maxHits;
	float scaleFactor;
	float damageReduceDist;
	UnityEngine.AI.NavMeshHit nmHit;
	Vector3 upperPoint;

	public Transform hitPlace;
	public Transform targetingSystem;

	Collider directHitCollider;

	/// <summary>
	/// The splash catches layers 10, 11, 12 and 14.
	/// </summary>
	int hittableLayerMask = 1 << 10 | 1 << 11 | 1 << 12 | 1 << 14;

	void OnEnable ()
	{
		StartCoroutine (ArtillaryStrike ());
	}

	IEnumerator ArtillaryStrike ()
	{
		lifetime = 0;
		scaleFactor = 1;
		targetingSystem.localScale = new Vector3 (scaleFactor, scaleFactor, scaleFactor);
        while (lifetime < maxLifeTime) {
			yield return null;
			lifetime += Time.deltaTime;

			// The marker shrinks from 1 to 1/(maxLifeTime+1); with the default 3 s it ends at
			// 0.25.
			scaleFactor = (maxLifeTime + 1 - lifetime) / (maxLifeTime + 1);
			targetingSystem.localScale = new Vector3 (scaleFactor, scaleFactor, scaleFactor);
		}
		Explode (hitPlace.position);

		DisableBullet ();
		yield break;
	}

	void Explode (Vector3 explosionPos)
	{
		directHitCollider = null;
		upperPoint = new Vector3 (explosionPos.x, explosionPos.y + 10, explosionPos.z);
		// The ray starts 10 units above and is 12 long, so it reaches 2 units below the aimed
		// point.
		if (Physics.Raycast (upperPoint , -transform.up, out rcHit, 12 , layerMask)) {
			directHitCollider = rcHit.collider;
			explosionPos = rcHit.point;
		} else if (UnityEngine.AI.NavMesh.SamplePosition (explosionPos, out nmHit, 1f, UnityEngine.AI.NavMesh.AllAreas)) {
			explosionPos = nmHit.position;
		}
		hitEffectPrefab.Spawn (explosionPos, Quaternion.identity);
		colliders = null;
		colliders = Physics.OverlapSphere (explosionPos, explosionRadius, hittableLayerMask);
		maxHits = 4;
		hits = 0;

		if (directHitCollider != null) {
			SetDamage (directHitCollider, explosionPos, explosionPos, 1, false);
		}
		
		foreach (Collider c in colliders) {
			// The direct hit already took full damage and is skipped here so it is not damaged
			// twice.
			if (c == directHitCollider) {
				continue;
			}
			damageReduceDist = 1 - Vector3.Distance (c.transform.position, explosionPos) / explosionRadius;
			damageReduceDist = Mathf.Max (0, damageReduceDist);
			SetDamage (c, explosionPos, explosionPos, damageReduceDist, false);
			hits++;
			// Breaking once the count exceeds 4 allows up to five splash hits besides the direct
			// one.
			if (hits > maxHits)
				break;
			
		}
	}

	protected override void DisableBullet ()
	{
		base.DisableBullet ();
		transform.rotation = Quaternion.identity;
		gameObject.Recycle ();
	}


	void OnDisable ()
	{
		StopAllCoroutines ();
	}
}
