namespace SshCrypto
{
    /// <summary>
    /// Algorithm names as they appear on the wire in negotiation lists and key blobs; matching is
    /// by exact string, so changing a value breaks interoperability with peers.
    /// </summary>
    internal static class SshAlgorithmNames
    {
        /// <summary>
        /// ECDSA with P-256 official standard curve.
        /// </summary>
        public const string EcdsaNistP256 = "ecdsa-sha2-nistp256";

        /// <summary>
        /// ECDSA with P-384 official standard curve.
        /// </summary>
        public const string EcdsaNistP384 = "ecdsa-sha2-nistp384";

        /// <summary>
        /// ECDSA with P-521 official standard curve.
        /// </summary>
        public const string EcdsaNistP521 = "ecdsa-sha2-nistp521";

        /// <summary>
        /// ECDSA with P-256 Brainpool curve.
        /// </summary>
        public const string EcdsaBrainpoolP256R1 = "ecdsa-sha2-brainpoolp256r1";

        /// <summary>
        /// ECDSA with P-384 Brainpool curve.
        /// </summary>
        public const string EcdsaBrainpoolP384R1 = "ecdsa-sha2-brainpoolp384r1";

        /// <summary>
        /// ECDSA with P-512 Brainpool curve.
        /// </summary>
        public const string EcdsaBrainpoolP512R1 = "ecdsa-sha2-brainpoolp512r1";

        /// <summary>
        /// ECDSA with P-256 non-standard curve.
        /// </summary>
        public const string EcdsaSecp256K1 = "ecdsa-sha2-secp256k1";

        /// <summary>
        /// ECDSA signature scheme with Curve25519.
        /// </summary>
        public const string EcdsaCurve25519 = "ecdsa-sha2-curve25519";

        /// <summary>
        /// ECDH with specified curve scheme prefix.
        /// </summary>
        public const string EcdhPrefix = "ecdh-";

        /// <summary>
        /// ECDH key exchange over NIST P-256 curves.
        /// </summary>
        public const string EcdhNistP256 = "ecdh-sha2-nistp256";

        /// <summary>
        /// ECDH with P-384 official standard curve.
        /// </summary>
        public const string EcdhNistP384 = "ecdh-sha2-nistp384";

        /// <summary>
        /// ECDH with P-521 official standard curve.
        /// </summary>
        public const string EcdhNistP521 = "ecdh-sha2-nistp521";

        /// <summary>
        /// ECDH key agreement scheme with P-256 Brainpool curve.
        /// </summary>
        public const string EcdhBrainpoolP256R1 = "ecdh-sha2-brainpoolp256r1";

        /// <summary>
        /// ECDH key agreement scheme with P-384 Brainpool curve.
        /// </summary>
        public const string EcdhBrainpoolP384R1 = "ecdh-sha2-brainpoolp384r1";

        /// <summary>
        /// ECDH key agreement scheme with P-512 Brainpool curve.
        /// </summary>
        public const string EcdhBrainpoolP512R1 = "ecdh-sha2-brainpoolp512r1";

        /// <summary>
        /// ECDH with P-256 non-standard curve.
        /// </summary>
        public const string EcdhSecp256K1 = "ecdh-sha2-secp256k1";

        /// <summary>
        /// ECDH key agreement scheme with Curve25519.
        /// </summary>
        public const string EcdhCurve25519 = "ecdh-sha2-curve25519";

        /// <summary>
        /// EdDSA signature scheme with Curve25519.
        /// </summary>
        public const string SshEd25519 = "ssh-ed25519";

        /// <summary>
        /// Key agreement scheme with Curve25519.
        /// </summary>
        public const string Curve25519Sha256 = "curve25519-sha256";

        /// <summary>
        /// DSA signature scheme.
        /// </summary>
        public const string SshDss = "ssh-dss";

        /// <summary>
        /// RSA signature scheme.
        /// </summary>
        public const string SshRsa = "ssh-rsa";

        /// <summary>
        /// EdDSA with Curve25519 and SHA-512.
        /// </summary>
        public const string Ed25519Sha512 = "ed25519-sha512";

        /// <summary>
        /// RSA algorithm scheme.
        /// </summary>
        public const string Rsa = "rsa";

        /// <summary>
        /// DSA algorithm scheme.
        /// </summary>
        public const string Dsa = "dsa";

        /// <summary>
        /// Diffie-Hellman key exchange scheme or algorithm.
        /// </summary>
        public const string DiffieHellman = "dh";

        /// <summary>
        /// Hash name part.
        /// </summary>
        public const string Sha2 = "sha2";

        /// <summary>
        /// Name part separator.
        /// </summary>
        public const string Separator = "-";

        /// <summary>
        /// x509 v3 DSA signature scheme.
        /// </summary>
        public const string X509V3SignDss = "x509v3-sign-dss";

        /// <summary>
        /// x509 v3 RSA signature scheme.
        /// </summary>
        public const string X509V3SignRsa = "x509v3-sign-rsa";
    }
}
