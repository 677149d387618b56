/*
 * Interface giving SSL settings, whether validation has happened, and a certificate-validation
 * callback.
 */
namespace AlsaVia.Net
{
    internal interface ISslHandler
    {
        bool IsValidated { get; }

        void ValidateCertificate(SslCertificateValidationEventArgs e);

        SslSettings SslSettings { get; }
    }
}
