/*
 * Copies the target's rotation onto this object every frame while a target is assigned.
 */
using UnityEngine;

public class RotationRepeater : MonoBehaviour {

	public Transform target;
	private Transform myTransform;
	
	void Awake () {
		myTransform = transform;	
	}
	
	void Update () {
		if(target != null)
		{
			myTransform.rotation = target.rotation;
		}
	}
}
