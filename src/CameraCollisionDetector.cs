/*
 * Sets the camera's auto-zoom to 1 while this trigger overlaps anything and back to 0 when an
 * overlap ends; on clients without local control the collider is turned off.
 */
using UnityEngine;

public class CameraCollisionDetector : MonoBehaviour
{
    public CameraPositionController cameraPositionController;
    public NetworkAgent networkAgent;

    void Start()
    {
        if (!networkAgent.LocalControl)
        {
            GetComponent<Collider>().enabled = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        cameraPositionController.SetAutoZoom(1f);
    }

    protected void OnTriggerStay(Collider other)
    {
        cameraPositionController.SetAutoZoom(1f);
    }

    protected void OnTriggerExit(Collider other)
    {
        // An exit sets 0 even if other overlaps remain, until the next Stay call sets 1 again.
        cameraPositionController.SetAutoZoom(0f);
    }
}
