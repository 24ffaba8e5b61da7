using UnityEngine;

public class Rotate : MonoBehaviour {
	private Transform myTransform;
	/// <summary>
	/// The curent rotation speed of the gameObject.
	/// </summary>
	private float curRotSpeed;
	/// <summary>
	/// The speed rotation of the gameObject.
	/// </summary>
	public float rotationSpeed = 150f;
	void Awake ()
	{
		//get the transform component.
		myTransform = GetComponent<Transform>();
		//used to alter this value rather than rotational speed.
		curRotSpeed = rotationSpeed;
	}
	/// <summary>
	/// Dividing by five makes the real rate a fifth of rotationSpeed, so 150 turns 30 degrees per
	/// second.
	/// </summary>
	void Update ()
	{
		//rotate the gameObject around its own center by rotSpeed degree all x seconds
		myTransform.RotateAround (myTransform.position, myTransform.up, (Time.deltaTime * curRotSpeed)/5);
	}
}
