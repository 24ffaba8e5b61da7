/*
 * An instant beam. One frame after it is enabled, a single raycast finds the first hit within
 * shootDistance, the line is stretched to that hit or to full range, and the hit is damaged once.
 * The beam then narrows to nothing over 0.3 s and the object is returned to its pool.
 */
using UnityEngine;
using System.Collections;

public class BulletLaser : Bullet
{
	public float maxBeamPower = 0.7f;
	LineRenderer lr;
	float beamPower;
	Quaternion rotation;
	
	
	
	float maxLifeTime = 0.3f;

	protected override void FindComponents ()
	{
		base.FindComponents ();
		myTransform = GetComponent<Transform> ();
		lr = GetComponent<LineRenderer> ();

	}

	void Start ()
	{	
		// Ten hit effects are prepared in a pool ahead of time for the Spawn calls made by hits.
		hitEffectPrefab.CreatePool (10);
	}

	
	void OnEnable ()
	{
		StartCoroutine (Hit ());
	}

	void OnDisable ()
	{
		StopAllCoroutines ();
	}

	void ProcessHit ()
	{
		if (Physics.Raycast (myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask)) {
			// The second line point is placed along local z at the hit distance, so the drawn beam
			// ends where the ray stopped.
			lr.SetPosition (1, new Vector3 (0, 0, rcHit.distance));
			SetDamage (rcHit.collider, myTransform.position, rcHit.point, 1f, true);

		} else {
			lr.SetPosition (1, new Vector3 (0, 0, shootDistance));
		}
	}

	IEnumerator Hit ()
	{	
		yield return null;

		ProcessHit ();

		float lifetime = 0;
		while (lifetime < maxLifeTime) {
			lifetime += Time.deltaTime;
			// Width falls linearly; at 0.15 s of 0.3 it is half of maxBeamPower, 0.35 with the
			// default.
			beamPower = (maxLifeTime - lifetime) / maxLifeTime * maxBeamPower;
			lr.startWidth = beamPower;
			lr.endWidth = beamPower;
			yield return null;
		}
	
		gameObject.Recycle ();
		
	}
}
