/*
 * A projectile that flies straight ahead every frame and can steer toward a target it picks a
 * short moment after launch. OnEnable resets the flight state and, when homingSensitivity is
 * nonzero, starts WaitForLock, which fills LockOnTarget using one of three search methods. Update
 * then aims at where that target will be when the missile arrives, turns partly toward that point,
 * and moves forward. The missile explodes once it has travelled past shootDistance, or on contact
 * with the enemy layer mask after its first 0.5 units.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletHomingMissile : BulletSlow 
{
	/// <summary>
	/// Lock delay in seconds, counted by adding Time.deltaTime, so the lock happens on the first
	/// frame after 0.05 s.
	/// </summary>
	protected float maxTimeBeforeLock = 0.05f;
	public float homingSensitivity;
	public bool heightCorrected;

	public float lockAngle;
	protected List<SearchableCharacter> scTemp = new List<SearchableCharacter>();

	protected bool changeDirectionCooldown;
	protected Transform LockOnTarget;
	protected Transform target;
	protected Quaternion rotation;
	protected Vector3 oneFrameAgo;
	protected Vector3 targetPositionCorrected;
	protected Vector3 targetSpeed;
	protected Vector3 rayDirection;
	protected float coolDownTime, timeBeforeLock, distanceToTarget, shellTimeToTarget, distance, damageReduceDist, targetDistance;
	protected SearchableCharacter searchableCharacter;

	protected void OnEnable()
	{
		start = true;
		LockOnTarget = null;
		travelledDistance = 0;
		collided = false;

		// With zero sensitivity no lock is sought, LockOnTarget stays null and Update only moves
		// the missile straight.
		if(homingSensitivity != 0)
			StartCoroutine(WaitForLock());
		
		if(destroyWithDelay)
		{
			if(myRenderer != null) myRenderer.enabled = true;
			myCollider.enabled = true;
			if(myParticleSystem != null)emission.enabled = true;
		}
	}

	protected IEnumerator WaitForLock()
	{
		timeBeforeLock = 0;
		while(timeBeforeLock < maxTimeBeforeLock)
		{
			timeBeforeLock += Time.deltaTime;
			yield return null;
		}

		// A set targetId means one specific character is chased; otherwise a nearest-opponent
		// search runs, restricted to a cone only when lockAngle is positive.
		if(targetId != -1)
		{
			LockOnTarget = FindNewTargetNetworked(targetId);
		} else
		{
			if(lockAngle <= 0)
				LockOnTarget = FindNewTarget();
			else
				LockOnTarget = FindNewTargetAdvanced();
		}
	}

	protected void Update () 
	{
		if(!start)
			return;
		
		if(LockOnTarget != null)
		{
			targetSpeed = LockOnTarget.position - oneFrameAgo;
			oneFrameAgo = LockOnTarget.position;

			distanceToTarget = Vector3.Distance(LockOnTarget.position, myTransform.position);

			shellTimeToTarget = distanceToTarget / bulletSpeed;
			// Lead example: 20 units away at bulletSpeed 40 gives 0.5 s; at deltaTime 0.02 that is
			// 25 frames, so a target moving 0.1 per frame is aimed 2.5 units ahead.
			targetPositionCorrected = LockOnTarget.position + targetSpeed * (shellTimeToTarget / Time.deltaTime);
			// The aim height is pushed past the target: with the target at y 1 and the missile at
			// y 4, the aim y is 3 − 8 = −5, a steeper dive.
			if(heightCorrected) targetPositionCorrected.y = (3 * LockOnTarget.position.y - 2 * myTransform.position.y);

			relativePos = targetPositionCorrected - myTransform.position;
			rotation = Quaternion.LookRotation(relativePos);
			// Each frame the missile turns only part of the way; sensitivity 2 at deltaTime 0.02
			// covers 4% of the remaining angle.
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rotation, homingSensitivity * Time.deltaTime);
		}
		
		myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);
		travelledDistance += Time.deltaTime * bulletSpeed;

		if(travelledDistance > shootDistance)
		{
			Explode(null, myTransform.position, myTransform.rotation, true);
		}
	}

	protected Transform FindNewTarget()
	{
		targetDistance = shootDistance;
		target = null;

		foreach(SearchableCharacter sc in CharacterStats.searhableCharacters)
		{
			// The missile's own transform is skipped so it never targets itself.
			if(sc.scTransform == transform) continue;
			if(sc.scTeamId != playerId && !sc.IsInvisible)
			{
				distance = Vector3.Distance(sc.scTransform.position, myTransform.position);
				if(distance < targetDistance)
				{
					targetDistance = distance;
					target = sc.scTransform;
				}
			}
		} 

		if(targetDistance >= shootDistance)
		{
			return null;
		}

		return target;
	}

	protected Transform FindNewTargetNetworked (int _targetId) 
	{
		// The first character whose id matches is returned; if none matches, the target field
		// comes back unchanged.
		searchableCharacters = CharacterStats.searhableCharacters;
		for(int i = 0; i < searchableCharacters.Count; i++)
		{
			searchableCharacter = searchableCharacters[i];

			if(searchableCharacter.characterId == _targetId)
			{
				target = searchableCharacter.scTransform;
				return target;
			}
		}

		return target;
	}

	protected Transform FindNewTargetAdvanced()
	{
		targetDistance = shootDistance;
		target = null;
		scTemp.Clear();

		foreach(SearchableCharacter sc in CharacterStats.searhableCharacters)
		{
			if(sc.scTransform == transform) continue;
			if(sc.scTeamId != playerId)
			{
				// Candidates must be in range and inside a cone around the missile's forward
				// direction; lockAngle 30 admits anything within 30 degrees either side.
				if(Vector3.Distance(sc.scTransform.position, myTransform.position) <= shootDistance
					&& Mathf.Abs(Vector3.Angle(myTransform.forward, sc.scTransform.position - myTransform.position)) 
					<= lockAngle)
				{
					scTemp.Add(sc);	
				}
			}
		}

		if(scTemp.Count == 0)
			return null;

		// A second pass picks the nearest of the cone candidates.
		foreach(SearchableCharacter sc in scTemp)
		{
			distance = Vector3.Distance(sc.scTransform.position, myTransform.position);
			if(distance < targetDistance)
			{
				targetDistance = distance;
				target = sc.scTransform;
			}
		} 

		return target;
	}

	protected override void ProcessCollision(Collider other)
	{
		// Contacts during the first 0.5 units of travel are ignored.
		if(travelledDistance < 0.5f)
		{
			return;
		}

		// The bit for the other object's layer is tested against the enemy mask; only a match
		// counts as a hit.
		if((layerMaskEnemy & (1 << other.gameObject.layer)) != 0)
		{
			collided = true;

			Explode(other, myTransform.position, myTransform.rotation, true);
		}
	}

	protected void OnDisable()
	{
		start = false;
		// Stopping coroutines here means a reused instance always starts a fresh lock wait in
		// OnEnable.
		StopAllCoroutines();
	}
}
