using UnityEngine;

public class DisableOnStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Lets an object be active in the editor and hide itself on its first frame.
		gameObject.SetActive(false);
	}
	
}
