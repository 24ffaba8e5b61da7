/*
 * A pooled ground mine. On enable it resets its body and starts two coroutines: one arms it after
 * 0.5 s, the other turns on the NavMeshAgent a frame later and explodes it after 10 s. While
 * armed, a trigger contact whose root NetworkAgent has a TeamId different from PlayerId starts
 * Detonation, which disarms, plays the jump effect, raises the body and then explodes. Explode
 * spawns the hit effect, damages nearby colliders with distance falloff and recycles the mine.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class BulletMine : Bullet
{
	public Transform mineBody;
	float maxLifeTime = 10f;

	float maxTimeBeforeArm = 0.5f;
	float lifeTime;
	float timeBeforeArm;
	float damageReduceDist;
	Vector3 mineStartPos;
	Vector3 mineEndPos;
	Collider[] colliders;
	bool armed;

	int maxHits;
	int hits;

	NavMeshAgent navMeshAgent;

	public GameObject jumpEffect;
	public AudioSource jumpSuound;

	/// <summary>
	/// Only layers 11, 12 and 14 are caught by the explosion.
	/// </summary>
	int hittableLayerMask = 1 << 11 | 1 << 12 | 1 << 14;

	protected override void FindComponents ()
	{
		base.FindComponents ();
		navMeshAgent = GetComponent<NavMeshAgent> ();
		// The agent stays off until the first frame of LifeTime.
		navMeshAgent.enabled = false;
	}

	void OnEnable ()
	{
		myTransform = transform;
		armed = false;
		jumpEffect.SetActive (false);
		StartCoroutine (WaitForArming ());
		StartCoroutine (LifeTime ());

		mineStartPos = Vector3.zero;
		mineEndPos = new Vector3 (mineStartPos.x, mineStartPos.y + 1.5f, mineStartPos.z);
		mineBody.localPosition = mineStartPos;
	}

	IEnumerator WaitForArming ()
	{
		timeBeforeArm = 0;
		while (timeBeforeArm < maxTimeBeforeArm) {
			timeBeforeArm += Time.deltaTime;
			yield return null;
		}
		armed = true;
	}


	IEnumerator LifeTime ()
	{
		lifeTime = 0;
		yield return null;

		navMeshAgent.enabled = true;

		while (lifeTime < maxLifeTime) {
			lifeTime += Time.deltaTime;
			yield return null;
		}

		Explode ();
	}

	IEnumerator Detonation ()
	{
		// Disarming first keeps further trigger callbacks from starting more detonations.
		armed = false;

		jumpEffect.SetActive (true);
		if (SettingsManager.enableSounds) jumpSuound.Play ();

		timeBeforeArm = 0;
		while (timeBeforeArm < maxTimeBeforeArm) {
			timeBeforeArm += Time.deltaTime;

			// The sine of the cube root eases the rise: at t = 0.125 the factor is sin(0.5) ≈
			// 0.48, and at t = 1 it is sin(1) ≈ 0.84, so the body tops out near 1.26 units.
			mineBody.localPosition = Vector3.Lerp (mineStartPos, mineEndPos, Mathf.Sin (Mathf.Pow (timeBeforeArm / maxTimeBeforeArm, 1f / 3f)));
			yield return null;
		}

		jumpEffect.SetActive (false);

		Explode ();


	}

	void Explode ()
	{
		hitEffectPrefab.Spawn (mineBody.position, mineBody.rotation);
		colliders = null;
		colliders = Physics.OverlapSphere (transform.position, explosionRadius, hittableLayerMask);


		maxHits = 5;
		hits = 0;

		foreach (Collider c in colliders) {
			// Falloff uses each collider's root position: half the radius away gives 0.5, and
			// anything beyond the radius is clamped to 0.
			damageReduceDist = 1 - Vector3.Distance (c.transform.root.position, myTransform.position) / explosionRadius;
			damageReduceDist = Mathf.Max (0, damageReduceDist);

			SetDamage (c, myTransform.position, myTransform.position, damageReduceDist, false);

			// The count rises after the damage and the loop stops once it exceeds 5, so up to six
			// colliders are hit.
			hits++;
			if (hits > maxHits)
				break;
		}

		DisableBullet ();
	}

	protected override void DisableBullet ()
	{
		
		base.DisableBullet ();
		gameObject.Recycle ();
	}

	/// <summary>
	/// OnTriggerStay also catches an enemy that was already inside when arming finished, which
	/// OnTriggerEnter would miss.
	/// </summary>
	void OnTriggerStay (Collider other)
	{
		if (!armed)
			return;
		

		networkAgent = other.transform.root.GetComponent<NetworkAgent> ();
		if (networkAgent != null) {
			if (networkAgent.TeamId != PlayerId) {
				isHittable = true;
			} else {
				isHittable = false;
			}
		} else {
			isHittable = false;
		}

		if (!isHittable)
			return;

		StartCoroutine (Detonation ());
	}

	void OnTriggerEnter (Collider other)
	{

		if (!armed)
			return;
		
		networkAgent = other.transform.root.GetComponent<NetworkAgent> ();
		if (networkAgent != null) {
			if (networkAgent.TeamId != PlayerId) {
				isHittable = true;
			} else {
				isHittable = false;
			}
		} else {
			isHittable = false;
		}

		if (!isHittable)
			return;

		StartCoroutine (Detonation ());
	}


	void OnDisable ()
	{
		armed = false;
		StopAllCoroutines ();
		// The agent is switched off so a reused mine starts without one until LifeTime turns it
		// back on.
		navMeshAgent.enabled = false;
	}
}
