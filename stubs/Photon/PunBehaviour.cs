// Stand-in for PUN classic's Photon.MonoBehaviour and Photon.PunBehaviour callback base.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null)
                {
                    pvCache = GetComponent<PhotonView>();
                }
                return pvCache;
            }
        }
    }

    /// <summary>PhotonNetwork calls these by name on every active MonoBehaviour.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        /// <summary>
        /// PUN's PunBehaviour declares many more callbacks, such as OnLeftRoom and
        /// OnPhotonPlayerDisconnected; only these ten exist here.
        /// </summary>
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
    }
}
