/*
 * A straight-flying fragment built on BulletSlow. On each enable it restores its visuals when
 * destroyWithDelay is set and fixes a flight speed, randomized slightly when chaoticSpeed is on.
 * Update moves it forward and disables it once it passes shootDistance.
 */
using UnityEngine;

public class BulletShrapnel : BulletSlow
{
    public bool chaoticSpeed;
    private float tempBulletSpeed;

    void OnEnable ()
	{
		start = true;
		collided = false;

		if(destroyWithDelay)
		{
			if(myRenderer != null) myRenderer.enabled = true;
			myCollider.enabled = true;
			if(myParticleSystem != null)emission.enabled = true;
		}

		// With bulletSpeed 100, chaotic speed picks a value from 95 to 105 and keeps it for the
		// whole flight.
		if (chaoticSpeed)
			tempBulletSpeed = bulletSpeed * Random.Range(0.95f, 1.05f);
		else
			tempBulletSpeed = bulletSpeed;
	}
	

	void Update ()
	{
		if(!start) return;
		myTransform.Translate(0, 0, tempBulletSpeed * Time.deltaTime, Space.Self);
		travelledDistance += Time.deltaTime * tempBulletSpeed;

		if(travelledDistance > shootDistance)
		{
			DisableBullet();
		}
	}

}
