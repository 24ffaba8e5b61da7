/*
 * On start, loads AppodealDemo if a nonzero result_gdpr preference is stored; otherwise, including
 * when unset, loads the GDPR scene.
 */
using UnityEngine;

public class loading : MonoBehaviour {
	
	void Start () {
		int result_gdpr = PlayerPrefs.GetInt ("result_gdpr", 0);
		bool result_is_empty = result_gdpr == 0;
		Debug.Log ("Appodeal loading...");
		if (result_is_empty == false) {
			UnityEngine.SceneManagement.SceneManager.LoadScene ("AppodealDemo");
		} else {
			UnityEngine.SceneManagement.SceneManager.LoadScene ("GDPR");
		}
	}
}
