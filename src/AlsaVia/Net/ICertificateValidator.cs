/*
 * Exposes an IgnoreErrors switch, a validation callback taking event args, and the SslSettings in
 * use.
 */
namespace AlsaVia.Net;


internal interface ICertificateValidator
{
	bool IgnoreErrors { get; }

	void ValidateCertificate(SslCertificateValidationEventArgs e);

	SslSettings Settings { get; }
}
