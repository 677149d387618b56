/*
 * Signs data for certificate creation with an in-memory asymmetric key, either supplied or freshly
 * generated, or with an existing certificate's key. Every constructor sets the algorithm
 * identifier from the hash and key algorithm before anything else, so the signature algorithm
 * follows the key type. SignData hashes with the identifier's hash algorithm and then passes the
 * hash to the certificate if one was given, otherwise to the key.
 */
namespace AlsaVia.Security {
    using System;

    internal class CertificateSigner {
        private readonly SysCertificate certificate;
        private readonly AsymmetricKeyAlgorithm key;
        private readonly AlgorithmId algorithmIdentifier;

        /// <summary>
        /// ToKeyAlgorithm runs while the constructor chain is evaluated, so a null key or one that
        /// is neither RSA nor DSA is rejected before any field is set.
        /// </summary>
        public CertificateSigner(SignatureHashAlgorithm hashAlgorithm, AsymmetricKeyAlgorithm key) : this(hashAlgorithm, ToKeyAlgorithm(key)) {
            this.key = key;
        }

        private CertificateSigner(SignatureHashAlgorithm hashAlgorithm, KeyAlgorithm keyAlgorithm) {
            this.algorithmIdentifier = AlgorithmId.Create(hashAlgorithm, keyAlgorithm);
        }

        /// <summary>
        /// Generates a new key of the given size. Only RSA and DSA are accepted, and any other
        /// value throws after the chained constructor has already built the identifier.
        /// </summary>
        public CertificateSigner(SignatureHashAlgorithm hashAlgorithm, KeyAlgorithm keyAlgorithm, int keySize) : this(hashAlgorithm, keyAlgorithm) {
            this.key = new AsymmetricKeyAlgorithm();
            AsymmetricKeyAlgorithmId algorithm;
            switch (keyAlgorithm) {
            case KeyAlgorithm.RSA:
                algorithm = AsymmetricKeyAlgorithmId.RSA;
                break;

            case KeyAlgorithm.DSA:
                algorithm = AsymmetricKeyAlgorithmId.DSA;
                break;

            default:
                throw ArgumentErrors.InvalidEnumArgument("keyAlgorithm", keyAlgorithm, "Unsupported key algorithm.");
            }
            this.key.GenerateKey(algorithm, keySize);
        }

        public CertificateSigner(SignatureHashAlgorithm hashAlgorithm, SysCertificate certificate) : this(hashAlgorithm, certificate.KeyAlgorithm) {
            this.certificate = certificate;
        }

        public PrivateKeyInfo ExportPrivateKey() {
            return this.key.GetPrivateKey();
        }

        public PublicKeyInfo ExportPublicKey() {
            return this.key.GetPublicKey();
        }

        public byte[] SignData(byte[] data) {
            byte[] hash = HashingAlgorithm.ComputeHash(this.algorithmIdentifier.GetHashAlgorithmId(), data);
            SignatureHashAlgorithm hashAlgorithm = this.algorithmIdentifier.GetSignatureHashAlgorithm();
            if (this.certificate != null) {
                return this.certificate.SignHash(hash, hashAlgorithm, true);
            }
            return this.key.SignHash(hash, hashAlgorithm);
        }

        public AlgorithmId AlgorithmIdentifier {
            get {
                return this.algorithmIdentifier;
            }
        }

        /// <summary>
        /// Maps the key's own algorithm id onto the KeyAlgorithm enum used to build the identifier.
        /// Only RSA and DSA map; anything else throws.
        /// </summary>
        private static KeyAlgorithm ToKeyAlgorithm(AsymmetricKeyAlgorithm key) {
            if (key == null) {
                throw new ArgumentNullException("key");
            }
            switch (key.Algorithm) {
            case AsymmetricKeyAlgorithmId.RSA:
                return KeyAlgorithm.RSA;

            case AsymmetricKeyAlgorithmId.DSA:
                return KeyAlgorithm.DSA;
            }
            throw ArgumentErrors.InvalidEnumArgument("keyAlgorithm", key.Algorithm, "Unsupported key algorithm.");
        }
    }
}
