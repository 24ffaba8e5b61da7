/*
 * Shows or hides the vehicle button when the local player's active character enters or leaves this
 * trigger. It acts only on the client that has local control of the NetworkAgent on this object's
 * root.
 */
using UnityEngine;

public class ControlChangeSphere : MonoBehaviour {

	private NetworkAgent networkAgent;
	private NetworkAgent otherNetworkAgent;

	private VehicleButton vehicleButton;

	// Use this for initialization
	private void Awake () {
		networkAgent = transform.root.GetComponent<NetworkAgent> ();
        vehicleButton = ObjectFinder.GetVehicleButton ();
    }

	private void OnTriggerEnter(Collider other){
		ActivateButton (true, other);
	}

	private void OnTriggerExit(Collider other){
		ActivateButton (false, other);
	}

	private void ActivateButton(bool activate, Collider targetCol){
		if (!networkAgent.LocalControl) {
			return;
		}

		otherNetworkAgent = targetCol.GetComponent<NetworkAgent> ();

		if (!otherNetworkAgent) {
			return;
		}

		// Only the locally spawned active player counts. Other networked characters entering the
		// sphere change nothing. On enter the button is handed the root object so it knows what it
		// refers to.
		if (targetCol.gameObject == PlayerSpawner.myActivePlayer) {
            if (activate)
            {
                vehicleButton.ActivateVehicleButton (networkAgent.gameObject);
			} else {
                vehicleButton.DeactivateVehicleButton ();
            }
            
        }
	}

}
