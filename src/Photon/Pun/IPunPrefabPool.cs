namespace Photon.Pun
{
    using UnityEngine;

    /// <summary>
    ///   An IPunPrefabPool is the minimal interface for classes which manage the
    ///   instantiation and destruction of networked objects.
    /// </summary>
    public interface IPunPrefabPool
    {
        /// <summary>
        ///   Implement this method to take over creation of networked objects.
        /// </summary>
        /// <param name="prefabId">
        ///   The name of the prefab.
        /// </param>
        /// <param name="position">
        ///   The position to spawn the object at in the scene.
        /// </param>
        /// <param name="rotation">
        ///   The rotation to spawn the object with in the scene.
        /// </param>
        /// <returns>The GameObject to use, or null if the request cannot be satisfied.</returns>
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

        /// <summary>
        ///   Implement this method to take over destruction of networked objects.
        /// </summary>
        /// <param name="gameObject">The object to destroy.</param>
        void Destroy(GameObject gameObject);
    }
}
