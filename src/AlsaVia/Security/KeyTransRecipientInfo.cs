using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace AlsaVia.Security
{
	/// <summary>
	/// KeyTransRecipientInfo ::= SEQUENCE { version, rid RecipientIdentifier, keyEncryptionAlgorithm,
	/// encryptedKey OCTET STRING }: the content key encrypted with the recipient's RSA key (PKCS#1 v1.5).
	/// </summary>
	public class KeyTransRecipientInfo : RecipientInfo, IAsn1Component
	{
		private DsaInteger version;

		private SubjectIdentifier identifier;

		private AlgorithmId keyEncryptionAlgorithm;

		private Asn1OctetString encryptedKey;

		private SysCertificate certificate;

		private SysCertificateChain certificateChain;

		internal KeyTransRecipientInfo()
		{
		}

		/// <summary>A recipient named by the certificate's issuer and serial number.</summary>
		public KeyTransRecipientInfo(SysCertificate certificate)
		{
			if (certificate == null)
			{
				throw new ArgumentNullException("certificate");
			}
			this.certificate = certificate;
			this.version = new DsaInteger(0);
			this.identifier = new SubjectIdentifier(certificate.GetIssuer(), certificate.SerialNumberBytes.ToArray());
			this.keyEncryptionAlgorithm = new AlgorithmId(new ObjectIdentifier(Asn1ObjectIdentifier.RsaEncryptionOid), new Asn1Null());
		}

		public override SubjectIdentifier RecipientIdentifier
		{
			get { return this.identifier; }
		}

		public override AlgorithmId KeyEncryptionAlgorithm
		{
			get { return this.keyEncryptionAlgorithm; }
		}

		public override byte[] EncryptedKey
		{
			get { return this.encryptedKey == null ? null : this.encryptedKey.Content; }
		}

		public override SysCertificate Certificate
		{
			get { return this.certificate; }
		}

		public override SysCertificateChain CertificateChain
		{
			get { return this.certificateChain; }
		}

		internal override bool IsAuthenticated
		{
			get { return false; }
		}

		internal override int Version
		{
			get { return this.version.IntValue(); }
		}

		internal override void LocateCertificate(SysCertificateStore certificateStore, ICertificateFinder certificateFinder)
		{
			if (this.certificate != null)
			{
				return;
			}
			this.certificateChain = FindChain(this.identifier, certificateStore, certificateFinder);
			this.certificate = this.certificateChain == null ? null : this.certificateChain[0];
		}

		/// <summary>The recipient's chain through the finder (the default search when null), or null.</summary>
		internal static SysCertificateChain FindChain(SubjectIdentifier identifier, SysCertificateStore certificateStore, ICertificateFinder certificateFinder)
		{
			SysCertificateChain chain = (certificateFinder ?? SysCertificateSearch.Default).Find(identifier, certificateStore);
			return chain != null && chain.Count > 0 ? chain : null;
		}

		/// <summary>Only RSA key transport is supported; with requirePrivateKey, the certificate must hold the key too.</summary>
		internal override bool IsSupported(bool requirePrivateKey)
		{
			if (this.keyEncryptionAlgorithm.Oid.Value != Asn1ObjectIdentifier.RsaEncryptionOid)
			{
				return false;
			}
			return !requirePrivateKey || (this.certificate != null && this.certificate.HasPrivateKey);
		}

		/// <summary>The content key, or null (when throwOnError is false) if it cannot be decrypted.</summary>
		internal override byte[] DecryptKey(bool throwOnError)
		{
			using (RSA rsa = this.certificate == null ? null : this.certificate.GetRSAPrivateKey())
			{
				if (rsa == null)
				{
					if (throwOnError)
					{
						throw new CryptographicException("No RSA private key for the recipient.");
					}
					return null;
				}
				try
				{
					return rsa.Decrypt(this.encryptedKey.Content, RSAEncryptionPadding.Pkcs1);
				}
				catch (CryptographicException)
				{
					if (throwOnError)
					{
						throw;
					}
					return null;
				}
			}
		}

		internal void EncryptKey(byte[] key)
		{
			using (RSA rsa = this.certificate.GetRSAPublicKey())
			{
				if (rsa == null)
				{
					throw new CryptographicException("The recipient's certificate has no RSA key.");
				}
				this.encryptedKey = new Asn1OctetString(rsa.Encrypt(key, RSAEncryptionPadding.Pkcs1));
			}
		}

		internal override RecipientInfo Clone()
		{
			KeyTransRecipientInfo clone = new KeyTransRecipientInfo();
			Asn1Encoder.Decode(clone, Asn1Writer.Encode(this));
			clone.certificate = this.certificate;
			clone.certificateChain = this.certificateChain;
			return clone;
		}

		void IAsn1Component.Start(Asn1Type type, bool constructed, int index)
		{
			Asn1Encoder.CheckType(Asn1Type.Sequence, type, constructed);
		}

		IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int index)
		{
			if (index == 0)
			{
				this.version = new DsaInteger();
				return this.version;
			}
			if (index == 65536)
			{
				this.identifier = new SubjectIdentifier(SubjectIdentifierType.SubjectKeyIdentifier);
				return new Asn1Tagged(this.identifier.GetComponent(), 0, Asn1Type.OctetString);
			}
			if (type == Asn1Type.Sequence && this.identifier == null)
			{
				this.identifier = new SubjectIdentifier(SubjectIdentifierType.IssuerAndSerialNumber);
				return this.identifier.GetComponent();
			}
			if (type == Asn1Type.Sequence)
			{
				this.keyEncryptionAlgorithm = new AlgorithmId();
				return this.keyEncryptionAlgorithm;
			}
			if (type == Asn1Type.OctetString)
			{
				this.encryptedKey = new Asn1OctetString();
				return this.encryptedKey;
			}
			return null;
		}

		void IAsn1Component.WriteContent(byte[] buffer, int offset, int count)
		{
		}

		void IAsn1Component.Finish()
		{
			if (this.version == null || this.identifier == null || this.keyEncryptionAlgorithm == null || this.encryptedKey == null)
			{
				throw new CryptographicException("Incomplete key transport recipient info.");
			}
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			IAsn1Component rid = this.identifier.GetComponent();
			if (this.identifier.Type == SubjectIdentifierType.SubjectKeyIdentifier)
			{
				rid = new Asn1Tagged(rid, 0, Asn1Type.OctetString);
			}
			writer.WriteSequence(this.version, rid, this.keyEncryptionAlgorithm, this.encryptedKey);
		}
	}
}
