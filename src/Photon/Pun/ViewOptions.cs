namespace Photon.Pun
{
    /// <summary>
    /// What part of a rigidbody gets synchronized.
    /// </summary>
    public enum OnSerializeRigidBody
    {
        OnlyVelocity = 0,
        OnlyAngularVelocity = 1,
        All = 2,
    }

    /// <summary>
    /// What part of a transform gets synchronized.
    /// </summary>
    public enum OnSerializeTransform
    {
        /// <summary>
        /// Explicit values keep the numbers stable if members are reordered.
        /// </summary>
        OnlyPosition = 0,
        OnlyRotation = 1,
        OnlyScale = 2,
        PositionAndRotation = 3,
        All = 4,
    }

    /// <summary>
    /// How ownership of a networked object can change.
    /// </summary>
    public enum OwnershipOption
    {
        /// <summary>
        /// Ownership options are fixed by number, from 0 to 2.
        /// </summary>
        Fixed = 0,
        Takeover = 1,
        Request = 2,
    }
}
