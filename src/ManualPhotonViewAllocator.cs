using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class ManualPhotonViewAllocator : MonoBehaviour
{
    public GameObject Prefab;

    /// <summary>
    /// Allocates a PhotonViewID for a new prefab instantiation and 
    /// easily passes the AllocatedViewID into the clients with RPC.
    /// </summary>
    public void AllocateManualPhotonView()
    {
        PhotonView photonView = gameObject.GetPhotonView();
        if (photonView == null)
        {
            Debug.LogError("Can't do manual instantiation without PhotonView component.");
            return;
        }

        // allocate a manual viewID
        int viewID = PhotonNetwork.AllocateViewID();

        // execute local and remote
        photonView.RPC("InstantiateRpc", PhotonTargets.AllBuffered, viewID);
    }

    [PunRPC]
    public void InstantiateRpc(int viewID)
    {
        // Each client spawns five units above its own last input hit position.
        GameObject ins = Instantiate(Prefab, InputToEvent.inputHitPos + new Vector3(0, 5, 0 ), Quaternion.identity);

        // assign viewId manually
        ins.GetPhotonView().viewID = viewID;

        OnClickDestroy destroyScript = ins.GetComponent<OnClickDestroy>();
        // The prefab must carry OnClickDestroy, or this line throws.
        destroyScript.DestroyByRpc = true;
    }
}
