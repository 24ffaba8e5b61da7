/*
 * Keeps a sight line ending at whatever the forward raycast hits, checking again every quarter
 * second while enabled. OnEnable starts the loop unless ObjectFinder reports demo mode, and
 * OnDisable stops it.
 */
using System.Collections;
using UnityEngine;

public class LaserSightScript : MonoBehaviour
{
	private LineRenderer lr;

	public float maxLength;

	private RaycastHit hit;

	private Transform myTransform;

	private WaitForSeconds laserSightWait = new WaitForSeconds(0.25f);

	private int layerMask = 23297;

	private void Awake()
	{
		lr = GetComponent<LineRenderer>();
		myTransform = GetComponent<Transform>();
	}

	private void OnEnable()
	{
		if (!ObjectFinder.GetDemoMode())
		{
			StartCoroutine(LaserSightCooldown());
		}
	}

	private IEnumerator LaserSightCooldown()
	{
		while (true)
		{
			if (Physics.Raycast(myTransform.position, myTransform.forward, out hit, maxLength, layerMask))
			{
				if (hit.collider)
				{
					// A hit within 1 unit of maxLength draws the full length instead. For example,
					// maxLength 50 with a hit at 49.5 draws 50.
					if (hit.distance + 1f < maxLength)
					{
						lr.SetPosition(1, new Vector3(0f, 0f, hit.distance));
					}
					else
					{
						lr.SetPosition(1, new Vector3(0f, 0f, maxLength));
					}
				}
			}
			else
			{
				lr.SetPosition(1, new Vector3(0f, 0f, maxLength));
			}
			yield return laserSightWait;
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}
}
