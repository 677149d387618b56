/*
 * Defines an internal contract for validating SSL certificates from event arguments, exposing the
 * current SSL settings and an enabled flag.
 */
using System.Net.Security;
using System.Security.Authentication;

using Rb = AlsaVia;
using System.Security.Cryptography.X509Certificates;

namespace AlsaVia.Net
{
	internal interface ISslCertificateValidator
	{
		void ValidateCertificate(SslCertificateValidationEventArgs e);

		SslSettings CurrentSslSettings
		{
			get;
		}

		bool IsEnabled
		{
			get;
		}
	}
}
