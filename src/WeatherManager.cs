/*
 * Cycles endlessly between clear and rainy periods by dimming a main light and toggling a particle
 * weather effect. OnEnable collects the effect's particle systems, records their longest constant
 * start lifetime and starts WeatherChangeCor. That coroutine waits out a clear period, then splits
 * a random rain period into tenths: one fades the light down, eight keep the effect on and one
 * fades the light back up. It then waits the longest particle lifetime, so emitted particles die
 * before the effect is hidden. EnableWeatherManager can stop the cycle and restore full light.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class WeatherManager : MonoBehaviour
{
	public float maxStepTime;
	public GameObject weatherEffect;
	public Light mainGameLight;
	public float effectOffLightPower; 
	public float effectOnLightPower; 
	
	private bool isRain;
	private float nextRainTime;
	private float partTime;
	private float endTime;
	private float lifetime;
	private float rainTime;
	private float sunTime;
	private float LightPower;
	private float difLightPower;
	private float psDisableLifetime;
	private float maxPsLifeTime;

	private List<MyParticleSystem> particleEmitters = new List<MyParticleSystem>();

	void OnEnable()
	{ 
	// With off 1.0 and on 0.4 the difference is 0.6, so the fade runs from 1.0 down to 0.4.
	difLightPower = effectOffLightPower - effectOnLightPower;
	// Inactive children are included, since the effect object is hidden between rain periods.
	foreach (var emitter in weatherEffect.GetComponentsInChildren<ParticleSystem>(true))
	{
		particleEmitters.Add(new MyParticleSystem(emitter));

		if (emitter.main.startLifetime.constant > maxPsLifeTime)
		{
			maxPsLifeTime = emitter.main.startLifetime.constant;
		}
	}

	weatherEffect.SetActive(false);
	StartCoroutine(WeatherChangeCor());
	}

	IEnumerator WeatherChangeCor()
	{
		while(true)
		{
		sunTime = GetNextRainTime();
		lifetime = 0;
		LightPower = effectOffLightPower;
		mainGameLight.intensity = LightPower;
		yield return new WaitForSeconds(sunTime);
		
		rainTime = GetNextRainTime();
		lifetime = 0;
		// A rain period of 80 s gives parts of 8 s: a fade down of 8 s, 64 s of rain and a fade up
		// of 8 s.
		partTime = rainTime / 10;
			while (lifetime < partTime)
			{
				LightPower = effectOffLightPower - difLightPower * (lifetime / partTime);
                mainGameLight.intensity = LightPower;
                yield return null;
                lifetime += Time.deltaTime;
			}
		
            foreach (var emitter in particleEmitters)
            {
				emitter.EnablePS();
            }
            weatherEffect.SetActive(true);
            
		lifetime = 0;
		partTime = rainTime / 10;
			while (lifetime < partTime * 8)
			{
                yield return null;
                lifetime += Time.deltaTime;
			}
			
			lifetime = 0;
			partTime = rainTime / 10;
			while (lifetime < partTime)
			{
				LightPower = effectOnLightPower + difLightPower * (lifetime / partTime) ;
				mainGameLight.intensity = LightPower;
                yield return null;
                lifetime += Time.deltaTime;
			}

			
			foreach (var emitter in particleEmitters)
			{
				emitter.DisableEmission();
			}
			
			lifetime = 0;
			// Emission has stopped, but particles already emitted live on until their lifetime
			// ends.
			while (lifetime < maxPsLifeTime)
			{
                yield return null;
                lifetime += Time.deltaTime;
			}

			weatherEffect.SetActive(false);
		}
	}

	/// <summary>
	/// Re-enabling calls OnEnable again, which starts a fresh cycle from the clear period.
	/// </summary>
	public void EnableWeatherManager(bool enable)
	{
		if(!enable && enabled)
		{
			StopAllCoroutines();
			weatherEffect.SetActive(false);
			mainGameLight.intensity = effectOffLightPower; 
			enabled = false;
		}

		if (enable && !enabled)
		{
			enabled = true;
		}
	}

	private float GetNextRainTime()
	{
		// Between 0.6 and 1.0 of maxStepTime, so 100 gives 60 to 100 s.
		nextRainTime = (Random.Range(0.6f, 1.0f)) * maxStepTime;
		return (nextRainTime);
	}
}
