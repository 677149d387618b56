using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace AlsaVia.Security
{
	/// <summary>An X.509 certificate; .NET's X509Certificate2 reads it.</summary>
	public class SysCertificate
	{
		private readonly X509Certificate2 certificate;

		public SysCertificate(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			this.certificate = X509CertificateLoader.LoadCertificate(data);
		}

		public SysCertificate(X509Certificate2 certificate)
		{
			this.certificate = certificate;
		}

		internal X509Certificate2 Certificate
		{
			get { return this.certificate; }
		}

		public DistinguishedName GetIssuer()
		{
			return new DistinguishedName(this.certificate.IssuerName.RawData);
		}

		public DistinguishedName GetSubject()
		{
			return new DistinguishedName(this.certificate.SubjectName.RawData);
		}

		/// <summary>The serial number as encoded (big-endian).</summary>
		public byte[] GetSerialNumber()
		{
			return this.certificate.SerialNumberBytes.ToArray();
		}

		/// <summary>The subject key identifier extension's value, or null when there is none.</summary>
		public byte[] GetSubjectKeyIdentifier()
		{
			X509SubjectKeyIdentifierExtension extension = this.certificate.Extensions["2.5.29.14"] as X509SubjectKeyIdentifierExtension;
			return extension == null ? null : extension.SubjectKeyIdentifierBytes.ToArray();
		}

		/// <summary>The subject public key: the content of the certificate's key BIT STRING.</summary>
		public byte[] GetPublicKey()
		{
			return this.certificate.PublicKey.EncodedKeyValue.RawData;
		}

		/// <summary>
		/// The RSA key's parameters. With includePrivateParameters, a certificate without a private
		/// key gives its public parameters when publicKeyFallback is set, and throws otherwise.
		/// </summary>
		public RSAParameters GetRSAParameters(bool includePrivateParameters, bool publicKeyFallback)
		{
			if (includePrivateParameters && (this.certificate.HasPrivateKey || !publicKeyFallback))
			{
				using (RSA privateKey = this.certificate.GetRSAPrivateKey())
				{
					if (privateKey == null)
					{
						throw new CryptographicException("The certificate has no RSA private key.");
					}
					return privateKey.ExportParameters(true);
				}
			}
			using (RSA publicKey = this.certificate.GetRSAPublicKey())
			{
				if (publicKey == null)
				{
					throw new CryptographicException("The certificate has no RSA key.");
				}
				return publicKey.ExportParameters(false);
			}
		}

		public byte[] GetRawCertData()
		{
			return this.certificate.RawData;
		}
	}
}
