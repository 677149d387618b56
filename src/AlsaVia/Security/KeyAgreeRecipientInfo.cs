using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>
	/// KeyAgreeRecipientInfo ::= SEQUENCE { version, originator [0] EXPLICIT OriginatorIdentifierOrKey,
	/// ukm [1] EXPLICIT OPTIONAL, keyEncryptionAlgorithm, recipientEncryptedKeys }. It is read and
	/// written back; key agreement itself is not supported, so its key is never decrypted.
	/// </summary>
	public class KeyAgreeRecipientInfo : RecipientInfo, IAsn1Component
	{
		private DsaInteger version;

		private RecipientIdentifier originator;

		private Asn1Container userKeyingMaterial;

		private AlgorithmId keyEncryptionAlgorithm;

		private RecipientIdentifierCollection recipientEncryptedKeys;

		private SysCertificate certificate;

		private SysCertificateChain certificateChain;

		internal KeyAgreeRecipientInfo()
		{
		}

		public override SubjectIdentifier RecipientIdentifier
		{
			get { return this.recipientEncryptedKeys.Count == 0 ? null : this.recipientEncryptedKeys[0].Identifier; }
		}

		public override AlgorithmId KeyEncryptionAlgorithm
		{
			get { return this.keyEncryptionAlgorithm; }
		}

		public override byte[] EncryptedKey
		{
			get { return this.recipientEncryptedKeys.Count == 0 ? null : this.recipientEncryptedKeys[0].Content; }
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
			SubjectIdentifier identifier = this.RecipientIdentifier;
			if (this.certificate != null || identifier == null)
			{
				return;
			}
			this.certificateChain = KeyTransRecipientInfo.FindChain(identifier, certificateStore, certificateFinder);
			this.certificate = this.certificateChain == null ? null : this.certificateChain[0];
		}

		internal override bool IsSupported(bool requirePrivateKey)
		{
			return false;
		}

		internal override byte[] DecryptKey(bool throwOnError)
		{
			if (throwOnError)
			{
				throw new CryptographicException("Key agreement recipients are not supported.");
			}
			return null;
		}

		internal override RecipientInfo Clone()
		{
			KeyAgreeRecipientInfo clone = new KeyAgreeRecipientInfo();
			Asn1Encoder.Decode(new Asn1Tagged(clone, 1, Asn1Type.Sequence), Asn1Writer.Encode(new Asn1Tagged(this, 1, Asn1Type.Sequence)));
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
			switch (index)
			{
				case 0:
					this.version = new DsaInteger();
					return this.version;
				case 65536:
					this.originator = new RecipientIdentifier();
					return new ExplicitTaggedElement(this.originator, 0);
				case 65537:
					this.userKeyingMaterial = new Asn1Container();
					return new ExplicitTaggedElement(this.userKeyingMaterial, 1);
				case 1:
					this.keyEncryptionAlgorithm = new AlgorithmId();
					return this.keyEncryptionAlgorithm;
				case 2:
					this.recipientEncryptedKeys = new RecipientIdentifierCollection();
					return this.recipientEncryptedKeys;
			}
			return null;
		}

		void IAsn1Component.WriteContent(byte[] buffer, int offset, int count)
		{
		}

		void IAsn1Component.Finish()
		{
			if (this.version == null || this.originator == null || this.keyEncryptionAlgorithm == null || this.recipientEncryptedKeys == null)
			{
				throw new CryptographicException("Incomplete key agreement recipient info.");
			}
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			if (this.userKeyingMaterial == null)
			{
				writer.WriteSequence(this.version, new ExplicitTaggedElement(this.originator, 0), this.keyEncryptionAlgorithm, this.recipientEncryptedKeys);
				return;
			}
			writer.WriteSequence(this.version, new ExplicitTaggedElement(this.originator, 0), new ExplicitTaggedElement(this.userKeyingMaterial, 1), this.keyEncryptionAlgorithm, this.recipientEncryptedKeys);
		}
	}
}
