/*
 * Animates a hovering ship through one coroutine, started in Start and stopped on disable, that
 * runs every frame. For locally controlled ships it wanders the NavMeshAgent hover height. It also
 * tilts two child platforms against changes in motion. Roll comes from the sideways part and pitch
 * from the forward part of the change in displacement between samples taken about every 0.3 s, and
 * both angles are eased each frame.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

public class SpaceshipAnimationControl : MonoBehaviour 
{
	public Transform krengenPlatform;
	public Transform tangagePlatform;

	public float minHeight;
	public float maxHeight;

	public float maxChangeHeightTime = 1;

	private float maxWaitTime = 0.3f;
	private float targetHeight = 1;

	private float krengenSpeed;
	private float krengenSpeedDynamic;
	private float krengenSpeedDynamicLerp;

	private float tangageSpeed;
	private float tangageSpeedDynamic;
	private float tangageSpeedDynamicLerp;

	private NetworkAgent networkAgent;
	private NavMeshAgent navMeshAgent;

	private Vector3 wpLocalRot;

	private bool dynamicHeight;
	private bool localControl;

	private float waitTime;
	private float changeHeightTime;

	private Vector3 myPos;
	private Vector3 myPosFrameAgo;
	private Vector3 movingSpeed;
	private Vector3 movingSpeedFrameAgo;
	private Vector3 speedDynamic;

	private void Awake()
	{
		networkAgent = GetComponent<NetworkAgent> ();
		navMeshAgent = GetComponent<NavMeshAgent> ();

		// Seeding the position keeps the first sample from producing a huge displacement.
		myPos = krengenPlatform != null ? krengenPlatform.position : transform.position;

	}

	private void Start () 
	{
		if (maxChangeHeightTime > 0)
		{
			dynamicHeight = true;
		}

		if (ObjectFinder.GetDemoMode()) 
		{
			minHeight = 1.5f;
			maxHeight = 1.8f;
		}

		ChackLocalControl ();

		StartCoroutine (CheckKrengen ()); 
	}


	/// <summary>
	/// This is public so localControl can be re-read later; Start calls it once.
	/// </summary>
	public void ChackLocalControl()
	{
		localControl = networkAgent.LocalControl;
	}


	IEnumerator CheckKrengen()
	{
		while (true) 
		{
			if (dynamicHeight && localControl) 
			{

				// Every maxChangeHeightTime seconds a new height is picked, and baseOffset then
				// eases toward it each frame.
				if (changeHeightTime > maxChangeHeightTime) {
					targetHeight = Random.Range (minHeight, maxHeight);
					changeHeightTime = 0;
				}

				changeHeightTime += Time.deltaTime;

				navMeshAgent.baseOffset = Mathf.Lerp (navMeshAgent.baseOffset, targetHeight, Time.deltaTime);
			}



			if (krengenPlatform != null && waitTime > maxWaitTime )
			{
				
				myPosFrameAgo = myPos;
				myPos = krengenPlatform.position;

				movingSpeedFrameAgo = movingSpeed;
				// This is the displacement over one sampling interval; its difference from the
				// previous interval acts as an acceleration.
				movingSpeed = myPos - myPosFrameAgo;

				speedDynamic = movingSpeed - movingSpeedFrameAgo;

				krengenSpeed = Vector3.Dot (-krengenPlatform.right, speedDynamic);

	
				// The value is scaled to degrees and clamped to ±45: a change of 0.2 units along
				// the platform's left gives 20 degrees of roll.
				krengenSpeedDynamic = Mathf.Clamp (krengenSpeed * 100, -45, 45);

				if (tangagePlatform != null)
				{
					tangageSpeed = Vector3.Dot (tangagePlatform.forward, speedDynamic);
					tangageSpeedDynamic = Mathf.Clamp (tangageSpeed * 100, -45, 45);
				}

				waitTime = 0;

			}

			waitTime += Time.deltaTime;


			if (krengenPlatform != null) 
			{
				// Easing at 5 × deltaTime smooths targets that only change at each sample.
				krengenSpeedDynamicLerp = Mathf.Lerp (krengenSpeedDynamicLerp, krengenSpeedDynamic, 5 * Time.deltaTime);
				krengenPlatform.localRotation = Quaternion.Euler (0, 0, krengenSpeedDynamicLerp);

			}

			if (tangagePlatform != null)
			{
				
				tangageSpeedDynamicLerp = Mathf.Lerp (tangageSpeedDynamicLerp, tangageSpeedDynamic, 5 * Time.deltaTime);
				tangagePlatform.localRotation = Quaternion.Euler (tangageSpeedDynamicLerp, 0, 0);
			}

			yield return null;
		}
	}


	private void OnDisable()
	{
		StopAllCoroutines ();
	}


}
