/*
 * Bullet variant that, one frame after being enabled, hacks nearby enemies that are not players
 * and have an active Ai for a time scaled down by their power, and parents a timed effect to each.
 * It reads the shared CharacterStats list and collects every target within hackDistance first. It
 * then handles one target per frame, waits totalLifeTime and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HackField : Bullet
{
	public float hackDistance = 5f;

	public float hackTime = 15f;

	public float totalLifeTime;

	private float actHackTime;

	private float lifeTime;

	private int actorPower;

	private GameObject hackEffect;

	private Ai ai;

	private HitEffect hackEffectHE;

	private List<SearchableCharacter> hackedSc = new List<SearchableCharacter>();

	private void OnEnable()
	{
		StartCoroutine(Hack());
	}

	private IEnumerator Hack()
	{
		yield return null;
		searchableCharacters = CharacterStats.searhableCharacters;
		hackedSc.Clear();
		for (int i = 0; i < searchableCharacters.Count; i++)
		{
			if (searchableCharacters[i].scTeamId != teamId && !searchableCharacters[i].scIsPlayer && Vector3.Distance(myTransform.position, searchableCharacters[i].scTransform.position) < hackDistance)
			{
				hackedSc.Add(searchableCharacters[i]);
			}
		}
		for (int i = 0; i < hackedSc.Count; i++)
		{
			if (hackedSc[i] != null)
			{
				ai = hackedSc[i].GetComponent<Ai>();
				if (ai != null && ai.isActiveAndEnabled)
				{
					actorPower = hackedSc[i].scPower;
					// Power 0 becomes 1 so the divisor is never zero; for example, power 32 gives
					// 15 / 32^0.15 ≈ 15 / 1.68 ≈ 8.9 seconds.
					if (actorPower == 0)
					{
						actorPower = 1;
					}
					actHackTime = hackTime / Mathf.Pow(actorPower, 0.15f);
					ai.Hack(teamId, actHackTime);
					hackEffect = hitEffectPrefab.Spawn(hackedSc[i].scTransform.position, Quaternion.Euler(0f, Random.Range(0, 360), 0f));
					hackEffectHE = hackEffect.GetComponent<HitEffect>();
					if (hackEffectHE != null)
					{
						hackEffectHE.maxLifeTime = actHackTime;
					}
					hackEffect.transform.SetParent(hackedSc[i].scTransform);
				}
			}
			// Yields once per collected target, so hacks spread across frames and the lifetime
			// count starts only after the last one.
			yield return null;
		}
		lifeTime = 0f;
		while (lifeTime < totalLifeTime)
		{
			lifeTime += Time.deltaTime;
			yield return null;
		}
		gameObject.SetActive(false);
	}

	protected override void FindComponents()
	{
		myTransform = GetComponent<Transform>();
	}
}
