/*
 * Bullet variant that, after one frame, repeatedly heals every same-team character within
 * healingDistance by healingPower, then deactivates once totalLifetime has passed. healingRate
 * counts heals per minute, and FindComponents turns it into seconds between heals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealingField : Bullet
{
	public float healingDistance = 5f;

	public float healingPower = 50f;

	public float healingRate = 60f;

	public float totalLifetime = 5f;

	private float lifetime;

	private float cooldownTime;

	private float maxCooldownTime;

	private CharacterStats cs;

	protected override void FindComponents()
	{
		myTransform = GetComponent<Transform>();
		// For example, healingRate 60 gives one heal per second and 120 gives one every 0.5
		// seconds.
		maxCooldownTime = 60f / healingRate;
	}

	private void OnEnable()
	{
		StartCoroutine(Healing());
	}

	private IEnumerator Healing()
	{
		yield return null;
		lifetime = 0f;
		cooldownTime = 0f;
		while (lifetime < totalLifetime)
		{
			lifetime += Time.deltaTime;
			cooldownTime += Time.deltaTime;
			yield return null;
			// This check runs after the yield, so a heal can still fire on the frame in which
			// lifetime passes totalLifetime.
			if (cooldownTime > maxCooldownTime)
			{
				cooldownTime = 0f;
				Heal();
			}
		}
		gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private void Heal()
	{
		searchableCharacters = CharacterStats.searhableCharacters;
		for (int i = 0; i < searchableCharacters.Count; i++)
		{
			if (searchableCharacters[i].scTeamId == teamId && Vector3.Distance(myTransform.position, searchableCharacters[i].scTransform.position) < healingDistance)
			{
				cs = searchableCharacters[i].scTransform.GetComponent<CharacterStats>();
				if (cs != null)
				{
					cs.UpdateHealth(healingPower);
				}
			}
		}
	}
}
