using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>
	/// PKCS#7 / CMS enveloped data (RFC 5652 section 6): content encrypted with a random content key
	/// (AES-256-CBC), the key encrypted for each recipient's certificate. Encode gives the ContentInfo
	/// DER; a decoded message is decrypted with a recipient's certificate and private key.
	/// </summary>
	public class EnvelopedData : IAsn1Component
	{
		private const string Aes256CbcOid = "2.16.840.1.101.3.4.1.42";

		private DsaInteger version;

		private readonly RecipientInfoCollection recipients;

		private bool recipientsFound;

		private EncryptedContentInfoNode encryptedContentInfo;

		private EnvelopedContentInfo contentInfo;

		public EnvelopedData(EnvelopedContentInfo contentInfo)
		{
			if (contentInfo == null)
			{
				throw new ArgumentNullException("contentInfo");
			}
			this.contentInfo = contentInfo;
			this.recipients = new RecipientInfoCollection(this);
		}

		/// <summary>Reads an encoded ContentInfo holding enveloped data.</summary>
		public EnvelopedData(byte[] encoded)
		{
			if (encoded == null)
			{
				throw new ArgumentNullException("encoded");
			}
			this.recipients = new RecipientInfoCollection(this);
			Asn1Encoder.Decode(new ContentInfoEncoder(this, new ObjectIdentifier(Asn1ObjectIdentifier.Pkcs7EnvelopedDataOid)), encoded);
		}

		public RecipientInfoCollection Recipients
		{
			get { return this.recipients; }
		}

		/// <summary>The plain content; null for a decoded message until it is decrypted.</summary>
		public EnvelopedContentInfo ContentInfo
		{
			get { return this.contentInfo; }
		}

		public byte[] Encode()
		{
			if (this.recipients.Count == 0)
			{
				throw new InvalidOperationException("The message has no recipients.");
			}
			if (this.contentInfo == null)
			{
				throw new InvalidOperationException("The message has not been decrypted.");
			}
			using (Aes aes = Aes.Create())
			{
				aes.KeySize = 256;
				aes.GenerateKey();
				aes.GenerateIV();
				AlgorithmId algorithm = new AlgorithmId(new ObjectIdentifier(Aes256CbcOid), new Asn1OctetString(aes.IV));
				byte[] encrypted;
				using (SymmetricKeyAlgorithm cipher = algorithm.CreateSymmetricAlgorithm())
				{
					encrypted = cipher.Encrypt(aes.Key, this.contentInfo.Content);
				}
				int highestVersion = 0;
				for (int i = 0; i < this.recipients.Count; i++)
				{
					KeyTransRecipientInfo recipient = this.recipients[i] as KeyTransRecipientInfo;
					if (recipient == null)
					{
						throw new CryptographicException("Only key transport recipients can be encrypted for.");
					}
					recipient.EncryptKey(aes.Key);
					highestVersion = Math.Max(highestVersion, recipient.Version);
				}
				this.encryptedContentInfo = new EncryptedContentInfoNode(new EnvelopedContentInfo(this.contentInfo.ContentType, encrypted), algorithm);
				// RFC 5652 6.1: version 2 when a recipient is named by subject key identifier, else 0.
				this.version = new DsaInteger(highestVersion == 0 ? 0 : 2);
			}
			return Asn1Writer.Encode(new ContentInfoEncoder(this, new ObjectIdentifier(Asn1ObjectIdentifier.Pkcs7EnvelopedDataOid)));
		}

		public void Decrypt(SysCertificateStore certificateStore)
		{
			this.Decrypt(certificateStore, SysCertificateSearch.Default);
		}

		/// <summary>
		/// Decrypts with the first recipient whose certificate (found in the store or through the
		/// finder) has its private key.
		/// </summary>
		public void Decrypt(SysCertificateStore certificateStore, ICertificateFinder certificateFinder)
		{
			for (int i = 0; i < this.recipients.Count; i++)
			{
				RecipientInfo recipient = this.recipients[i];
				if (!recipient.IsSupported(false))
				{
					continue;
				}
				recipient.LocateCertificate(certificateStore, certificateFinder);
				if (!recipient.IsSupported(true))
				{
					continue;
				}
				byte[] key = recipient.DecryptKey(false);
				if (key == null)
				{
					continue;
				}
				using (SymmetricKeyAlgorithm cipher = this.encryptedContentInfo.CreateSymmetricAlgorithm())
				{
					byte[] content = cipher.Decrypt(key, this.encryptedContentInfo.Content);
					this.contentInfo = new EnvelopedContentInfo(this.encryptedContentInfo.ContentType.Oid, content);
				}
				return;
			}
			throw new CryptographicException("No recipient certificate with its private key was found.");
		}

		void IAsn1Component.Start(Asn1Type type, bool constructed, int index)
		{
			Asn1Encoder.CheckType(Asn1Type.Sequence, type, constructed);
		}

		IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int index)
		{
			// originatorInfo [0] and unprotectedAttrs [1] are skipped.
			if (index == 0)
			{
				this.version = new DsaInteger();
				return this.version;
			}
			if (type == Asn1Type.Set && !this.recipientsFound)
			{
				this.recipientsFound = true;
				return this.recipients;
			}
			if (type == Asn1Type.Sequence && this.encryptedContentInfo == null)
			{
				this.encryptedContentInfo = new EncryptedContentInfoNode();
				return this.encryptedContentInfo;
			}
			return null;
		}

		void IAsn1Component.WriteContent(byte[] buffer, int offset, int count)
		{
		}

		void IAsn1Component.Finish()
		{
			if (this.version == null || !this.recipientsFound || this.encryptedContentInfo == null)
			{
				throw new CryptographicException("Incomplete enveloped data.");
			}
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			writer.WriteSequence(this.version, this.recipients, this.encryptedContentInfo);
		}
	}
}
