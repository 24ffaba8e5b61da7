/*
 * DisableLS has an empty body, so calling it has no effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisableLaserSights : MonoBehaviour {
 	 LineRenderer lr;

    public void DisableLS() {
   }
}
