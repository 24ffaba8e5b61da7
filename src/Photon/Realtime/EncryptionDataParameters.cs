namespace Photon.Realtime
{
    /// <summary>
    /// Wraps up internally used key-codes for Operations and Authentication to avoid conflicts.
    /// </summary>
    /// <remarks>
    /// These keys are used to establish an encrypted connection (along with Operation EncryptionKeyExchange),
    /// as well as in the Authentication process.
    /// </remarks>
    public static class EncryptionDataParameters
    {
        /// <summary>
        /// Key for the encryption mode entry. These byte keys share one parameter table, so each
        /// must stay distinct.
        /// </summary>
        public const byte Mode = 0;

        /// <summary>Encrypted symmetric secret / used for AES.</summary>
        public const byte Secret1 = 1;

        /// <summary>Encrypted init vector (IV) / used for AES.</summary>
        public const byte Secret2 = 2;
    }
}
