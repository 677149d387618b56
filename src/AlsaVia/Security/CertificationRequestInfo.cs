namespace AlsaVia.Security
{
	using System;
	using System.Security.Cryptography;

	/// <summary>
	/// Represents the information block of a certification request.
	/// </summary>
	internal class CertificationRequestInfo : IAsn1Component
	{
		#region Class Variables

		private DsaInteger version;
		private IssuerName subject;
		private PublicKeyInfo publicKey;
		/// <summary>
		/// Created eagerly, so Attributes is never null. Decoding fills this same collection
		/// instead of replacing it.
		/// </summary>
		private CryptographicAttributeCollection attributes = new CryptographicAttributeCollection();

		#endregion Class Variables
		#region Class Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CertificationRequestInfo">CertificationRequestInfo</see> class.
		/// </summary>
		internal CertificationRequestInfo() 
		{
			// A newly built request has version 0 (v1, RFC 2986). Decoding replaces it with the value read.
			this.version = new DsaInteger(0);
		}

		#endregion Class Constructors
		#region Class Properties

		/// <summary>
		/// Gets or sets the subject name.
		/// </summary>
		public DistinguishedName Subject 
		{
			get 
			{
				// Reading requires a subject, because it is dereferenced without a check after
				// being set to null.
				return this.subject.Name;
			}
			set 
			{
				if (value == null) 
				{
					this.subject = null;
					return;
				}

				this.subject = new IssuerName(value);
			}
		}

		/// <summary>
		/// Gets the attributes of the request.
		/// </summary>
		public CryptographicAttributeCollection Attributes 
		{
			get { return this.attributes; }
		}

		/// <summary>
		/// Gets or sets the public key information.
		/// </summary>
		public PublicKeyInfo PublicKey 
		{
			get { return this.publicKey; }
			set { this.publicKey = value; }
		}

		#endregion Class Properties
		#region ASN1Stream Interface

		void IAsn1Component.Start(Asn1Type tagContext, bool tagConstructed, int tagNumber)
		{
			Asn1Encoder.CheckType(Asn1Type.Sequence, tagContext, tagConstructed);
		}

		/// <summary>
		/// Tag number 65536 carries the attributes in context tag 0 as a SET, fed into the existing
		/// collection. Numbers 0, 1 and 2 are version, subject and public key. Anything else
		/// returns null.
		/// </summary>
		IAsn1Component IAsn1Component.StartConstructed(Asn1Type tagContext, bool tagConstructed, int tagNumber)
		{
			switch (tagNumber) 
			{
				case 65536:
					return new Asn1Tagged(this.attributes, 0, Asn1Type.Set);
				case 0:
					this.version = new DsaInteger();
					return this.version;
				case 1:
					this.subject = new IssuerName();
					return this.subject;
				case 2:
					this.publicKey = new PublicKeyInfo();
					return this.publicKey;
			}
			return null;
		}

		void IAsn1Component.WriteContent(byte[] octets, int offset, int length)
		{
		}

		/// <summary>
		/// Version, subject and key are required. The key and the attributes then run their own
		/// checks, so either can still reject the block.
		/// </summary>
		void IAsn1Component.Finish() 
		{
			if (this.version == null) 
			{
				throw new CryptographicException("Version not found in public key and challenge.");
			}

			if (this.subject == null) 
			{
				throw new CryptographicException("Subject not found in public key and challenge.");
			}

			if (this.publicKey == null) 
			{
				throw new CryptographicException("Public key info not found in public key and challenge.");
			}

			this.publicKey.Validate();
			this.attributes.Validate();
		}

		void IAsn1Component.WriteTo(Asn1Writer asn1Stream)
		{
			// CertificationRequestInfo ::= SEQUENCE {
			// 		version       INTEGER,
			// 		subject       Name,
			// 		subjectPKInfo SubjectPublicKeyInfo,
			// 		attributes    [0] Attributes }
			asn1Stream.WriteSequence(new IAsn1Component[4] {this.version, this.subject, this.publicKey, new Asn1Tagged(this.attributes, 0, Asn1Type.Set)});
		}

		#endregion ASN1Stream Interface
	}
}
