/*
 * Spawns pooled enemies locally, without the network. Update fires a flash and an enemy whenever
 * the spawner is active, off cooldown and has resources left. It then starts a cooldown of 60 /
 * spownRate seconds, so spownRate counts spawns per minute (200 gives 0.3 s).
 */
using UnityEngine;
using System.Collections;

public class SpawnerLocal : MonoBehaviour 
{
	public GameObject enemyPrefab;
	public GameObject flashPrefab;

	public int startSpownResource;
	public float spownRate = 200;


	private int spownResource;
	private Transform barrelEndTransform;
	private Transform spownPointTransform;

	private bool spowning;
	private bool cooldown;

	private float angle;

	void Start()
	{
		barrelEndTransform = transform.Find ("BarrelEnd").GetComponent<Transform> ();
		spownPointTransform = transform.Find ("SpownPoint").GetComponent<Transform> ();

		// OnEnable runs before Start, so on the first enable this random 0–5 s delay overrides the
		// cleared cooldown and staggers the spawners.
		StartCoroutine (StartCooldown ());
	}


	void Update()
	{
		if(spowning && !cooldown && spownResource > 0)
		{
			flashPrefab.Spawn(barrelEndTransform.position, barrelEndTransform.rotation);
			enemyPrefab.Spawn(spownPointTransform.position, spownPointTransform.rotation);

			angle += 90;

			spownResource -- ;
			StartCoroutine (WaitForCooldown (60 / spownRate));
		}
	}

	IEnumerator StartCooldown()
	{
		cooldown = true;

		float coolDownTime = Random.Range(0f, 5f);

		float cooldownTimePassed = 0f;

		while (cooldownTimePassed < coolDownTime)
		{
			cooldownTimePassed += Time.deltaTime;
			yield return null;
		}

		cooldown = false;
	}


	IEnumerator WaitForCooldown(float coolDownTime)
	{
		cooldown = true;

		// angle grows by 90 with each spawn, so the spawner turns a quarter turn about its y axis
		// after each one.
		transform.eulerAngles = new Vector3( 0, angle, 0);

		float cooldownTimePassed = 0f;

		while (cooldownTimePassed < coolDownTime)
		{
			cooldownTimePassed += Time.deltaTime;
			yield return null;
		}

		cooldown = false;
	}

	void OnEnable()
	{
		flashPrefab.CreatePool (5);

		angle = transform.rotation.z;

		StopAllCoroutines ();

		spownResource = startSpownResource;

		spowning = true;
		// Later enables skip the random delay, because Start runs only once.
		cooldown = false;
	}

	void OnDisable()
	{
		spowning = false;
		cooldown = false;
	}


}
