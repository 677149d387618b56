using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
    /// <summary>
    /// Represents a CMS recipient information structure.
    /// </summary>
    public abstract class RecipientInfo
    {
        /// <summary>
        /// Stays null until a non-null message is associated, and never changes after that.
        /// </summary>
        private EnvelopedData owningMessage;
        /// <summary>
        /// Gets the <see cref="SubjectIdentifier"/> for this recipient info.
        /// </summary>
        public abstract SubjectIdentifier RecipientIdentifier { get; }
        /// <summary>
        /// Gets the <see cref="AlgorithmId"/> used for encrypting the session key.
        /// </summary>
        public abstract AlgorithmId KeyEncryptionAlgorithm { get; }
        /// <summary>
        /// Gets the session key.
        /// </summary>
        public abstract byte[] EncryptedKey { get; }
        /// <summary>
        /// Gets the <see cref="SysCertificate"/> that corresponds to this recipient.
        /// </summary>
        public abstract SysCertificate Certificate
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="SysCertificateChain"/> of the corresponding <see cref="SysCertificate"/> that corresponds
        /// to this recipient.
        /// </summary>
        public abstract SysCertificateChain CertificateChain { get; }

        internal abstract void LocateCertificate(SysCertificateStore certificateStore, ICertificateFinder certificateFinder);
        internal abstract byte[] DecryptKey(bool flag);

        #region Internal

        /// <summary>
        /// Returns null while no message has been associated.
        /// </summary>
        internal EnvelopedData OwningMessage
        {
            get { return owningMessage; }
        }

        /// <summary>
        /// Ties this recipient to one message at most; once set, the link can never be cleared or
        /// replaced.
        /// </summary>
        internal virtual void AssociateMessage(EnvelopedData message)
        {
            // A null message is silently ignored, so any existing link stays unchanged.
            if (message != null)
            {
                // Throws on any second association, even when the same message is passed again.
                if (this.owningMessage != null)
                {
                    throw new CryptographicException(
                        "The recipient was already associated with another message.");
                }

                owningMessage = message;
            }
        }
        internal abstract bool IsSupported(bool flag);

        internal abstract bool IsAuthenticated { get; }
        internal abstract int Version { get; }

        internal abstract RecipientInfo Clone();

        #endregion Internal
    }
}
