using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace AlsaVia.Security
{
	/// <summary>What 014 asks of a certificate (007's SysCertificate holds the rest).</summary>
	public partial class SysCertificate
	{
		/// <summary>Wraps a .NET certificate, with its private key if it has one.</summary>
		public SysCertificate(X509Certificate2 certificate) : base(certificate)
		{
		}

		public DistinguishedName GetIssuer()
		{
			return new DistinguishedName(this.IssuerName.RawData);
		}

		public DistinguishedName GetSubject()
		{
			return new DistinguishedName(this.SubjectName.RawData);
		}

		/// <summary>The subject key identifier extension's value, or null when there is none.</summary>
		public byte[] GetSubjectKeyIdentifier()
		{
			X509SubjectKeyIdentifierExtension extension = this.Extensions["2.5.29.14"] as X509SubjectKeyIdentifierExtension;
			return extension == null ? null : extension.SubjectKeyIdentifierBytes.ToArray();
		}

		/// <summary>
		/// The RSA key's parameters. With includePrivateParameters, a certificate without a private
		/// key gives its public parameters when publicKeyFallback is set, and throws otherwise.
		/// </summary>
		public RSAParameters GetRSAParameters(bool includePrivateParameters, bool publicKeyFallback)
		{
			if (includePrivateParameters && (this.HasPrivateKey || !publicKeyFallback))
			{
				using (RSA privateKey = this.GetRSAPrivateKey())
				{
					if (privateKey == null)
					{
						throw new CryptographicException("The certificate has no RSA private key.");
					}
					return privateKey.ExportParameters(true);
				}
			}
			using (RSA publicKey = this.GetRSAPublicKey())
			{
				if (publicKey == null)
				{
					throw new CryptographicException("The certificate has no RSA key.");
				}
				return publicKey.ExportParameters(false);
			}
		}
	}
}
