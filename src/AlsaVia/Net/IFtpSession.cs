/*
 * Internal session contract: a control-channel security flag, SSL settings and a certificate
 * validation hook.
 */
namespace AlsaVia.Net
{
    internal interface IFtpSession
    {
        bool IsControlChannelSecure { get; }
        void ValidateCertificate(SslCertificateValidationEventArgs e);
        SslSettings SslSettings { get; }
    }
}
