using UnityEngine;

public class MenuCreator : MonoBehaviour {
    public GameObject menuPrefab;

	// Use this for initialization
	void Awake () {
        // Runs in Awake, so the menu exists before Start methods.
        Instantiate(menuPrefab);
	}
}
