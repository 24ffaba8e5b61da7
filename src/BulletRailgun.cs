/*
 * A piercing beam. One frame after enable, it gathers every hit along 50 units, sorts them nearest
 * first and damages one per frame, stopping at maxHitCount, where the beam is cut at that hit. The
 * beam then fades over 0.5 s and the object recycles.
 */
using UnityEngine;
using System.Collections;

public class BulletRailgun : Bullet
{
	public float maxBeamPower = 0.7f;
	LineRenderer lr;
	float beamPower;
	Quaternion rotation;
	RaycastHit[] hits;

	float maxLifeTime = 0.5f;

	protected override void FindComponents ()
	{
		base.FindComponents ();
		myTransform = GetComponent<Transform> ();
		lr = GetComponent<LineRenderer> ();
	}

	void Start ()
	{
		hitEffectPrefab.CreatePool (10);
	}

	void OnEnable ()
	{
		// Any strike still running on a reused instance is cancelled before a new one starts.
		StopAllCoroutines ();
		StartCoroutine (Hit ());
	}

	void OnDisable ()
	{
		StopAllCoroutines ();
	}

	IEnumerator Hit ()
	{	
		yield return null;

		// Pierces everything along 50 units; RaycastAll returns hits in no guaranteed order, so
		// they are sorted nearest first.
		hits = Physics.RaycastAll (myTransform.position, myTransform.forward, 50f, layerMask);
		System.Array.Sort (hits, (a, b) => a.distance.CompareTo (b.distance));
		rcHit = new RaycastHit ();
		int i = 0;

		if(hits.Length > 0) rcHit = hits[hits.Length - 1];

		// The beam first spans the full shootDistance and is shortened only if the hit cap is
		// reached.
		lr.SetPosition (1, new Vector3 (0, 0, shootDistance));

		while (i <= hits.Length - 1)
		{
			try{ 
				rcHit = hits[i];
				SetDamage (rcHit.collider, myTransform.position, rcHit.point, 1, true);
			}catch{}
			yield return null;
			i++;
			// With maxHitCount 3 and five hits, hits 0 to 2 are damaged over three frames and the
			// beam ends at the third hit.
			if(i == maxHitCount)
            {
				lr.SetPosition(1, new Vector3(0, 0, rcHit.distance));
				break;
            }
		}

		float lifetime = 0;
		while (lifetime < maxLifeTime)
		{
			lifetime += Time.deltaTime;
			beamPower = (maxLifeTime - lifetime) / maxLifeTime * maxBeamPower;
			lr.startWidth = beamPower;
			lr.endWidth = beamPower;
			yield return null;
		}

		gameObject.Recycle();
	}
}
