using UnityEngine;

public class RotationStabilisator : MonoBehaviour {
	
	private Transform myTransform;
	
	void Start () {
		myTransform = transform;
	}
	
	/// <summary>
	/// LateUpdate runs after parents move, so this reset wins every frame.
	/// </summary>
	void LateUpdate () {
		//set the rotation to identity value.
		//so it will remove all the parent rotation
		myTransform.rotation = Quaternion.identity;
	}
}
