/*
 * Declares a contract exposing SSL settings, SSL permission and certificate validation.
 */
namespace AlsaVia.Net
{
	interface ISslCertificateHandler
	{
		SslSettings SecurityOptions { get; }
		bool AllowsSsl { get; }

		void ValidateCertificate(SslCertificateValidationEventArgs e);
	}
}
