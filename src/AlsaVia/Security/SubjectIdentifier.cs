using System;

namespace AlsaVia.Security
{
	public enum SubjectIdentifierType
	{
		IssuerAndSerialNumber,
		SubjectKeyIdentifier,
		OriginatorPublicKey
	}

	/// <summary>Names a certificate by issuer and serial number or by subject key identifier (or an originator by its public key).</summary>
	public class SubjectIdentifier
	{
		private readonly SubjectIdentifierType type;

		private readonly IssuerAndSerialNumber2 issuerAndSerialNumber;

		private readonly Asn1OctetString subjectKeyIdentifier;

		private readonly OriginatorPublicKeyInfo originatorKey;

		public SubjectIdentifier(DistinguishedName issuer, byte[] serialNumber)
			: this(new IssuerAndSerialNumber2(issuer, serialNumber))
		{
		}

		public SubjectIdentifier(byte[] subjectKeyIdentifier)
			: this(new Asn1OctetString(subjectKeyIdentifier))
		{
		}

		internal SubjectIdentifier(IssuerAndSerialNumber2 issuerAndSerialNumber)
		{
			this.type = SubjectIdentifierType.IssuerAndSerialNumber;
			this.issuerAndSerialNumber = issuerAndSerialNumber;
		}

		internal SubjectIdentifier(Asn1OctetString subjectKeyIdentifier)
		{
			this.type = SubjectIdentifierType.SubjectKeyIdentifier;
			this.subjectKeyIdentifier = subjectKeyIdentifier;
		}

		internal SubjectIdentifier(OriginatorPublicKeyInfo originatorKey)
		{
			this.type = SubjectIdentifierType.OriginatorPublicKey;
			this.originatorKey = originatorKey;
		}

		/// <summary>An identifier of the given kind whose node is still to be decoded (see GetComponent).</summary>
		internal SubjectIdentifier(SubjectIdentifierType type)
		{
			this.type = type;
			switch (type)
			{
				case SubjectIdentifierType.IssuerAndSerialNumber:
					this.issuerAndSerialNumber = new IssuerAndSerialNumber2();
					break;
				case SubjectIdentifierType.SubjectKeyIdentifier:
					this.subjectKeyIdentifier = new Asn1OctetString();
					break;
				default:
					this.originatorKey = new OriginatorPublicKeyInfo();
					break;
			}
		}

		/// <summary>The node that encodes (and decodes) this identifier.</summary>
		internal IAsn1Component GetComponent()
		{
			if (this.issuerAndSerialNumber != null)
			{
				return this.issuerAndSerialNumber;
			}
			if (this.subjectKeyIdentifier != null)
			{
				return this.subjectKeyIdentifier;
			}
			return this.originatorKey;
		}

		public SubjectIdentifierType Type
		{
			get { return this.type; }
		}

		public DistinguishedName Issuer
		{
			get { return this.issuerAndSerialNumber == null ? null : this.issuerAndSerialNumber.Issuer; }
		}

		public byte[] SerialNumber
		{
			get { return this.issuerAndSerialNumber == null ? null : this.issuerAndSerialNumber.SerialNumber; }
		}

		public byte[] SubjectKeyIdentifier
		{
			get { return this.subjectKeyIdentifier == null ? null : this.subjectKeyIdentifier.Content; }
		}
	}

	/// <summary>Finds the chain of the certificate a subject identifier names.</summary>
	public interface ICertificateFinder
	{
		SysCertificateChain Find(SubjectIdentifier subjectIdentifier, SysCertificateStore additional);
	}
}
