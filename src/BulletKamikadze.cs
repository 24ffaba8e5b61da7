/*
 * Once enabled, it waits one frame and then deals 10000 explosive damage to the CharacterStats on
 * its own root object, so it destroys whatever carries it.
 */
using UnityEngine;
using System.Collections;

public class BulletKamikadze : Bullet
{
		protected override void FindComponents ()
		{
				base.FindComponents ();
				// The damage receiver is the root object this component sits under, not anything
				// it touches.
				characterStats = transform.root.GetComponent<CharacterStats> ();
				myTransform = GetComponent<Transform> ();
		}

		void OnEnable ()
		{
				StartCoroutine (Hit ());
		}

		void OnDisable ()
		{	
				StopAllCoroutines ();
		}

		IEnumerator Hit ()
		{
				yield return null;
				characterStats.TakeDamage (Bullet.DamageType.Explosive, 10000, 1, transform.position, Vector3.zero, 0, 0, -777);
				
		}
}
