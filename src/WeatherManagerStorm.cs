/*
 * Plays lightning on a light while enabled. OnEnable takes the light's current intensity as the
 * base. StormEffectCor then fires two or three flashes, plays one random thunder sound if sounds
 * are enabled, restores the base and waits 0.7 to 1.2 of maxStepTime before repeating. OnDisable
 * stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class WeatherManagerStorm : MonoBehaviour
{
	public float maxStepTime;
	public Light mainGameLight;
	public AudioSource[] thunderSounds;
	
	private float effectOffLightPower; 
	private float effectOnLightPower; 
	private float partTime;
	private float lifetime;
	private float lightningTime = 0.3f;
	private float ratio;
	private float sunTime;

	void OnEnable()
	{ 
		effectOffLightPower = mainGameLight.intensity;

		StartCoroutine(StormEffectCor());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private float GetNextRainTime()
	{
		return ((Random.Range(0.7f, 1.2f)) * maxStepTime);
	}
	
	IEnumerator StormEffectCor()
	{
		while(true)
		{ 
			lifetime = 0;
			// The integer overload excludes the upper bound, so two or three flashes.
			int numOfLightings =  Random.Range(2, 4);
			for (int i = 0; i < numOfLightings; i++)
			{
				lifetime = 0;
				// Each flash lasts 0.15 to 0.45 s and peaks at base plus 5–10 times base.
				partTime = Random.Range(0.5f, 1.5f) * lightningTime;
				effectOnLightPower = Random.Range(5f, 10f) * effectOffLightPower;
				while (lifetime < partTime)
				{
					// The cosine is near 0 at the start and end of the pulse and 1 at its middle,
					// so with base 1 and a flash strength of 7 the peak is 8.
					ratio = 1f * Mathf.Cos(3.14f * (lifetime / partTime - 0.5f));
					mainGameLight.intensity = effectOffLightPower + effectOnLightPower * ratio;

					lifetime += Time.deltaTime;
					yield return null;
				}
			}

			if (SettingsManager.enableSounds)
			{ 
				int thunderInd = Random.Range(0, thunderSounds.Length); 
				if (thunderSounds[thunderInd] != null)
				{
					thunderSounds[thunderInd].Play();
				}
			}
			
			sunTime = GetNextRainTime();
			lifetime = 0;
			mainGameLight.intensity = effectOffLightPower; 
			while (lifetime < sunTime)
			{
				yield return null;
				lifetime += Time.deltaTime;
			}
		}
	}
}
