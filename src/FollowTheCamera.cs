using UnityEngine;


/// <summary>
/// Update pos for gameObject, that have this script, acording for main camera position and orientation.
/// Use for rotor objects.
/// </summary>
public class FollowTheCamera : MonoBehaviour {

	Transform myTransform;


	Transform cameraTransform;


	public float myYoffset = 3f;


	float myYpos;


	Vector3 virtualLookAt;


	public bool rotateWithCamera = true;


	/// <summary>
	/// Start runs once, so ObjectFinder.GetCamera() must already return the camera at that point.
	/// </summary>
	void Start () {
		cameraTransform = ObjectFinder.GetCamera().transform;
		myTransform = this.GetComponent< Transform >();
		myYpos = myTransform.position.y;
	}
	

	void Update () {
		myYpos = cameraTransform.position.y + myYoffset;
		myTransform.position = new Vector3( cameraTransform.position.x, myYpos, cameraTransform.position.z );

		if ( rotateWithCamera) {
			// The look point sits at the object's own height, so the object only turns around the
			// vertical axis and follows the camera's heading.
			virtualLookAt = cameraTransform.position + cameraTransform.forward * 5f;
			virtualLookAt.y = myYpos;
			myTransform.LookAt( virtualLookAt );
		}
	}
}
