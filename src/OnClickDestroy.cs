using System.Collections;
using UnityEngine;

/// <summary>Provides OnClick() event to network-destroy this GameObject.</summary>
[RequireComponent(typeof(PhotonView))]
public class OnClickDestroy : Photon.MonoBehaviour {
    public bool DestroyByRpc;
    public void OnClick() {
        if (!DestroyByRpc) {
            // use this to destroy:
            //  - scene objects with PhotonView
            //  - connected player's objects with PhotonViews and ownership 
            PhotonNetwork.Destroy(gameObject);
        }
        else {
            // alternative: call a buffered RPC so that every client removes the object on its own.
            photonView.RPC("DestroyRpc", PhotonTargets.AllBuffered);
        }
    }
    /// <summary>DestroyRpc will be executed on all clients (because we call it buffered at owner's join</summary>
    [PunRPC]
    public IEnumerator DestroyRpc() {
        Destroy(gameObject);
        // Destroy only takes effect at the end of the frame, so the view ID is released one frame
        // later, after the object is gone.
        yield return 0; 
        PhotonNetwork.UnAllocateViewID(photonView.viewID);
    }
}
