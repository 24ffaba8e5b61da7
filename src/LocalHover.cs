/*
 * Bobs the object along local Y: a sine phase advances each frame and the position eases toward
 * sin(phase) times hoverDiap.
 */
using UnityEngine;

public class LocalHover : MonoBehaviour {

	public float hoverSpeed = 1.0f;
	public float hoverDiap = 0.5f;
	private float currentLerpTime, offset, targetOffset;
	private Vector3 targetPosition;



	
	void OnEnable(){
		currentLerpTime = 0.0f;
	}

	void Update () {
		currentLerpTime += Time.deltaTime * hoverSpeed;
		// Resets the phase after one full 2π cycle.
		if (currentLerpTime > Mathf.PI*2) currentLerpTime = 0.0f;
		float per = Mathf.Sin (currentLerpTime) * hoverDiap;
		targetPosition = new Vector3 (transform.localPosition.x, per, transform.localPosition.z);
		transform.localPosition = Vector3.Lerp (transform.localPosition, targetPosition,  Time.deltaTime);

	}
}
