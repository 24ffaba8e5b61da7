/*
 * Shows a straight beam along the local z axis that thins linearly to nothing over maxLifeTime and
 * then deactivates its object unless noAutoDisable is set. Awake takes the LineRenderer's starting
 * width as full power, and each OnEnable resets the length and width and starts the fade.
 */
using System.Collections;
using UnityEngine;

public class LaserRay : MonoBehaviour
{
	public float maxLength;

	public float maxLifeTime;

	public bool noAutoDisable;

	private LineRenderer lr;

	private float lifeTime;

	private float maxBeamPower;

	private float currentWidth;

	private void Awake()
	{
		lr = GetComponent<LineRenderer>();
		maxBeamPower = lr != null ? lr.startWidth : 0f;
	}

	private void OnEnable()
	{
		lr.SetPosition(1, new Vector3(0f, 0f, maxLength));
		lr.startWidth = maxBeamPower;
		lr.endWidth = maxBeamPower;
		if (maxLifeTime > 0f)
		{
			StartCoroutine(LifeTime());
		}
	}

	private IEnumerator LifeTime()
	{
		lifeTime = 0f;
		while (lifeTime < maxLifeTime)
		{
			lifeTime += Time.deltaTime;
			yield return null;
			if (lr != null && lifeTime < maxLifeTime)
			{
				// Example: maxLifeTime 1, lifeTime 0.5 and full width 0.2 give 0.1. Widths under
				// 0.05 are snapped to zero.
				currentWidth = (maxLifeTime - lifeTime) / maxLifeTime * maxBeamPower;
				if (currentWidth < 0.05f)
				{
					currentWidth = 0f;
				}
				lr.startWidth = currentWidth;
				lr.endWidth = currentWidth;
			}
		}
		if (!noAutoDisable)
		{
			gameObject.SetActive(false);
		}
	}
}
