/*
 * Debug overlay that labels the object InputToEvent reports as pointed at. Next to the cursor it
 * shows the object's PhotonView id, whether it is a scene view, and whether it is mine or which
 * player owns it.
 */
using UnityEngine;

[RequireComponent(typeof(InputToEvent))]
public class PointedAtGameObjectInfo : MonoBehaviour
{
    void OnGUI()
    {
        if (InputToEvent.goPointedAt != null)
        {
            PhotonView view = InputToEvent.goPointedAt.GetPhotonView();
            if (view != null)
            {
                // GUI y runs top-down while mouse y runs bottom-up, hence Screen.height minus the
                // mouse y.
                GUI.Label(new Rect(Input.mousePosition.x + 5, Screen.height - Input.mousePosition.y - 15, 300, 30), string.Format("ViewID {0} {1}{2}", view.viewID, (view.isSceneView)? "scene ":"", (view.isMine) ? "mine" : "owner: " +view.ownerId));
            }
        }
    }
}
