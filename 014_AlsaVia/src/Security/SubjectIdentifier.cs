using System;

namespace AlsaVia.Security
{
	public enum SubjectIdentifierType
	{
		IssuerAndSerialNumber,
		SubjectKeyIdentifier
	}

	/// <summary>Names a certificate by issuer and serial number, or by subject key identifier.</summary>
	public class SubjectIdentifier
	{
		private readonly SubjectIdentifierType type;

		private readonly DistinguishedName issuer;

		private readonly byte[] serialNumber;

		private readonly byte[] subjectKeyIdentifier;

		public SubjectIdentifier(DistinguishedName issuer, byte[] serialNumber)
		{
			if (issuer == null)
			{
				throw new ArgumentNullException("issuer");
			}
			if (serialNumber == null)
			{
				throw new ArgumentNullException("serialNumber");
			}
			this.type = SubjectIdentifierType.IssuerAndSerialNumber;
			this.issuer = issuer;
			this.serialNumber = serialNumber;
		}

		public SubjectIdentifier(byte[] subjectKeyIdentifier)
		{
			if (subjectKeyIdentifier == null)
			{
				throw new ArgumentNullException("subjectKeyIdentifier");
			}
			this.type = SubjectIdentifierType.SubjectKeyIdentifier;
			this.subjectKeyIdentifier = subjectKeyIdentifier;
		}

		public SubjectIdentifierType Type
		{
			get { return this.type; }
		}

		public DistinguishedName Issuer
		{
			get { return this.issuer; }
		}

		public byte[] SerialNumber
		{
			get { return this.serialNumber; }
		}

		public byte[] SubjectKeyIdentifier
		{
			get { return this.subjectKeyIdentifier; }
		}
	}

	/// <summary>Finds the chain of the certificate a subject identifier names.</summary>
	public interface ICertificateFinder
	{
		SysCertificateChain Find(SubjectIdentifier subjectIdentifier, SysCertificateStore additional);
	}
}
