/*
 * Decides whether a TLS server certificate is accepted, trying in order the accept-all setting,
 * the host's validation event, and then either the injected validator or the verifier from the SSL
 * settings. The most recently accepted leaf certificate is remembered, so the same certificate
 * seen again by this adapter is accepted without going through those steps.
 */
using System;
using AlsaVia.Security;

namespace AlsaVia.Net
{
    internal class CertificateValidatorAdapter : IServerCertificateValidator
    {
        private readonly ISslSettingsHost settingsHost;
        private readonly IServerCertificateValidator fallbackValidator;
        private string lastAcceptedCertificate;

        public CertificateValidatorAdapter(ISslSettingsHost host, IServerCertificateValidator validator)
        {
            settingsHost = host;
            fallbackValidator = validator;
        }

        public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
        {
            // The raw leaf bytes rendered as a hex string serve as the cache key, compared by
            // value.
            string certificate = BitConverter.ToString(certificateChain.LeafCertificate.GetRawCertData());
            if (lastAcceptedCertificate != null && lastAcceptedCertificate == certificate)
            {
                return TlsCertificateAcceptance.Accept;
            }
            TlsCertificateAcceptance? acceptance = null;
            if (settingsHost.SslSettings.SslAcceptAllCertificates)
            {
                acceptance = TlsCertificateAcceptance.Accept;
            }
            else if (settingsHost.HasValidatingCertificateHandler)
            {
                ValidationArgs e = new ValidationArgs(socket, commonName, certificateChain);
                settingsHost.OnValidatingCertificate(e);
                // The handler may leave Result unset; a null acceptance means undecided and falls
                // through to the validators below.
                acceptance = e.Acceptance;
            }
            if (!acceptance.HasValue)
            {
                // An injected validator takes precedence over the one configured in the SSL
                // settings.
                if (fallbackValidator != null)
                {
                    acceptance = fallbackValidator.Verify(socket, commonName, certificateChain);
                }
                else
                {
                    acceptance = settingsHost.SslSettings.SslServerCertificateVerifier.Verify(socket, commonName,
                        certificateChain);
                }
            }
            if (acceptance.Value == TlsCertificateAcceptance.Accept)
            {
                // Only acceptances are cached, so a rejection is re-evaluated next time, and a
                // newly accepted certificate replaces the previous one.
                lastAcceptedCertificate = certificate;
            }
            return acceptance.Value;
        }

        private class ValidationArgs : SslCertificateValidationEventArgs
        {
            public ValidationArgs(TlsSocket tlsSocket, string commonName, SysCertificateChain certificateChain)
                : base(tlsSocket, commonName, certificateChain)
            {
            }

            /// <summary>
            /// Exposes the base Result so Verify can read the handler's decision, with null meaning
            /// undecided.
            /// </summary>
            public TlsCertificateAcceptance? Acceptance
            {
                get { return base.Result; }
            }
        }
    }
}
