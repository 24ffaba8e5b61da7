/*
 * A forward-moving shock wave that widens as it travels. Its per-hit damage falls linearly from
 * maxDamage at launch to minDamage at full range. Each trigger contact with a non-bullet collider
 * that takes damage spends the current damage from a totalDamage budget. The wave is disabled past
 * shootDistance or once the budget drops below zero. With destroyWithDelay set, it is hidden and
 * recycled only after its trail has had time to fade.
 */
using UnityEngine;
using System.Collections;

public class BulletShockWave : Bullet 
{
	public bool destroyWithDelay;
	public float expansionCoeff;
	float totalDamageTemp;
	float damageDiff;
	float scale;

    public float maxDamage = 200;
    public float minDamage = 50;
    public float totalDamage = 800;

	bool start;
	bool collided;

	float travelledDistance;
	float waitBeforeDestroyTime;
	float maxWaitBeforeDestroyTime;
	Renderer myRenderer;
	Collider myCollider;
	TrailRenderer myTrailRenderer;

	void OnEnable ()
	{
		start = true;
        // The damage range and budget are reset on every enable, so a pooled wave starts fresh.
        damageDiff = maxDamage - minDamage;
        totalDamageTemp = totalDamage;
        

        if (destroyWithDelay)
		{
			if(myRenderer != null) myRenderer.enabled = true;
			myCollider.enabled = true;
		}
	}

	void OnDisable ()
	{
		travelledDistance = 0;
		StopAllCoroutines ();
	}


	 void Update ()
	{
		if(!start) return;
		myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);
		travelledDistance += Time.deltaTime * bulletSpeed;

        // Width grows with distance: expansionCoeff 4 at halfway gives scale 3, so localScale is
        // (3, 1, 1).
        scale = 1 + (travelledDistance / shootDistance) * expansionCoeff;
        // At launch this is maxDamage; halfway with 200 and 50 it is 50 + 150 × 0.5 = 125; at full
        // range it is 50.
        damage = minDamage + damageDiff * ((shootDistance - travelledDistance) / shootDistance);

        myTransform.localScale = new Vector3(scale, 1, scale/3);

        if (travelledDistance > shootDistance)
		{
			DisableBullet();
		}

        // The wave stops only once the budget is below zero: at a constant 200 per hit, four hits
        // leave exactly 0 and a fifth is needed.
        if(totalDamageTemp < 0)
            DisableBullet();
	}

	void OnTriggerEnter (Collider other)
	{
		if(!start) return;

		ProcessCollision (other);
	}

	protected void ProcessCollision(Collider other)
    {
        // Contacts before the wave has moved 0.01 units are ignored.
        if (travelledDistance < 0.01f)
        {
            return;
        }
        
        // Colliders carrying a Bullet component pass through without effect or budget cost.
        otherBullet = other.GetComponent<Bullet>();
        if(otherBullet != null)
        {
            return;
        }

        // The budget is charged only when SetDamage reports that damage was applied.
        collided = SetDamage(other, initialPos, other.transform.position, 1f, true, false, true);

        if(collided)
            totalDamageTemp -= damage;
    }

	protected override void DisableBullet ()
	{
		base.DisableBullet ();
		// Clearing start halts movement and trigger handling while the delayed recycle runs.
		start = false;

		if(destroyWithDelay)
			StartCoroutine(WaitBeforeDestroy());
		else
		{
			myTransform.rotation = Quaternion.identity;
			gameObject.Recycle();
		}
	}

	protected override void FindComponents ()
	{
		base.FindComponents ();
		myTransform = GetComponent<Transform>();
		myRenderer = myTransform.GetComponent<MeshRenderer>();
		if(myRenderer == null) myRenderer = GetComponentInChildren<MeshRenderer>();
		myCollider = myTransform.GetComponent<Collider>();
		myTrailRenderer = myTransform.GetComponent<TrailRenderer>();
		if(myTrailRenderer == null) myTrailRenderer = GetComponentInChildren<TrailRenderer>();
		// The delay equals the trail's lifetime, so the trail can fade out before recycling; with
		// no active trail the recycle happens at once.
		if(myTrailRenderer!=null && myTrailRenderer.enabled)
			maxWaitBeforeDestroyTime = myTrailRenderer.time;
		else
			maxWaitBeforeDestroyTime = 0;

	}
	
	protected IEnumerator WaitBeforeDestroy()
	{
		if(myRenderer != null) myRenderer.enabled = false;
		myCollider.enabled = false;

		waitBeforeDestroyTime = 0;
		while(waitBeforeDestroyTime < maxWaitBeforeDestroyTime)
		{
			waitBeforeDestroyTime += Time.deltaTime;
			yield return null;
		}
		
		myTransform.rotation = Quaternion.identity;
		gameObject.Recycle();
	}
}
