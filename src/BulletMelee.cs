/*
 * A melee strike. Half a second after enabling, it damages every actor found in a capsule between
 * two points once each, then deactivates itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletMelee : Bullet
{
	[Space(10)]
	public Transform hitCapsulePoint1;
	public Transform hitCapsulePoint2;
	public float hitCapsuleRadius;
	Collider[] damageRecieverColliders;

	void Start ()
	{
		myTransform = transform;
	}

	void OnEnable ()
	{
		StartCoroutine (Hit ());
	}

	IEnumerator Hit ()
	{
		yield return new WaitForSeconds (0.5f);
		ProcessHit ();
		yield return null;
		gameObject.SetActive (false);
	}

	void ProcessHit ()
	{
		hittedActorIds.Clear();
		// Only colliders on layerMask inside the capsule are gathered.
		damageRecieverColliders = Physics.OverlapCapsule (hitCapsulePoint1.position, hitCapsulePoint2.position, hitCapsuleRadius, layerMask);
		for (int i = 0; i < damageRecieverColliders.Length; i++) {
			hittedCol = damageRecieverColliders [i];
			damageReciever = hittedCol.GetComponent<DamageReciever> ();
			if (damageReciever != null) {
				// Receivers on the striker's own team are skipped; colliders without a receiver
				// count only if they carry a ForceField.
				if (damageReciever.TeamId != TeamId) {
					hittedActorId = damageReciever.ActorId;
				} else {
					continue;
				}
			} else {
				forceField = hittedCol.GetComponent<ForceField> ();
				if (forceField != null) {
					hittedActorId = forceField.ActorId;
				} else {
					continue;
				}
			}
			// One actor can own several colliders, so ids are deduplicated to apply damage once
			// per actor per swing.
			if (hittedActorIds.Contains (hittedActorId)) {
				continue;
			}
			hittedActorIds.Add (hittedActorId);
			SetDamage (hittedCol, myTransform.position, hittedCol.transform.position, 1, true, false, true);
		}

	}

}
