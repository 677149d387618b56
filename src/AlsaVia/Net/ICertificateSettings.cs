/*
 * Contract exposing a certificate-validation switch, a validation hook and SSL settings.
 */
namespace AlsaVia.Net {
    internal interface ICertificateSettings {

        bool ValidatesCertificates { get; }
        void ValidateCertificate(SslCertificateValidationEventArgs e);
        SslSettings Settings { get; }
    }
}
