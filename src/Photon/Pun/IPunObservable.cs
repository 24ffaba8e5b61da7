namespace Photon.Pun
{
    using UnityEngine;


    /// <summary>
    /// Defines the OnPhotonSerializeView method to make it easy to implement correctly for observation.
    /// </summary>
    public interface IPunObservable
    {
        /// <summary>By implementing this method, a PUN component can send and receive it's fields by using the PhotonStream provided.</summary>
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }
}
