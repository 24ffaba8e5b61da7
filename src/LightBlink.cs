/*
 * Blinks the attached Light: after one second it sets the intensity to 1, after another second it
 * sets it to 0, and then it restarts itself. The courWork flag lets only one loop run at a time,
 * and OnDisable clears the flag as it stops the coroutine.
 */
using System.Collections;
using UnityEngine;

public class LightBlink : MonoBehaviour
{
	private float blinkSpeed = 1f;

	private float llightOnIntensity = 1f;

	private float lightOffIntensity;

	private bool courWork;

	private float waitTime;

	private void OnEnable()
	{
		StartCoroutine(blink());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		// The stopped loop never clears its flag, so the restart in OnEnable would exit at once.
		courWork = false;
	}

	private IEnumerator blink()
	{
		if (!courWork)
		{
			courWork = true;
			waitTime = 0f;
			while (waitTime < blinkSpeed)
			{
				waitTime += Time.deltaTime;
				yield return null;
			}
			GetComponent<Light>().intensity = llightOnIntensity;
			waitTime = 0f;
			while (waitTime < blinkSpeed)
			{
				waitTime += Time.deltaTime;
				yield return null;
			}
			GetComponent<Light>().intensity = lightOffIntensity;
			courWork = false;
			// The flag is cleared before this call, so the new run passes the guard and the cycle
			// continues.
			StartCoroutine(blink());
		}
	}
}
