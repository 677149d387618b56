/*
 * Decides whether to accept a TLS server certificate and remembers the last accepted leaf
 * certificate, so the same certificate is accepted again at once. The checks run in a fixed order:
 * the accept-all setting, then the handler's validation event when IsValidated is set, and then,
 * if no decision was made, the injected verifier or else the settings' verifier.
 */
using System;
using AlsaVia.Security;

namespace AlsaVia.Net
{
    internal class CachingCertificateValidator : IServerCertificateValidator
    {
        private readonly ISslHandler eventSource;
        private readonly IServerCertificateValidator certificateVerifier;

        private string successfullyValidatedCertFingerPrint;

        public CachingCertificateValidator(
            ISslHandler eventSource,
            IServerCertificateValidator certificateVerifier
            )
        {
            this.eventSource = eventSource;
            this.certificateVerifier = certificateVerifier;
        }

        public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
        {
            // The whole raw certificate as hex text, so a match compares every byte; for example,
            // leading bytes 0x30 0x82 give "30-82".
            string certificateFingerPrint = BitConverter.ToString(certificateChain.LeafCertificate.GetRawCertData());

            if (successfullyValidatedCertFingerPrint != null && successfullyValidatedCertFingerPrint == certificateFingerPrint)
                return TlsCertificateAcceptance.Accept;

            TlsCertificateAcceptance? certificateAccepted = null;

            if(eventSource.SslSettings.SslAcceptAllCertificates)
                certificateAccepted = TlsCertificateAcceptance.Accept;
            else if (eventSource.IsValidated)
            {
                var eventArgs = new ValidationArgs(socket, commonName, certificateChain);
                eventSource.ValidateCertificate(eventArgs);

                // Decision is null when the event handler left Result unset, and Verify then falls
                // through to a verifier.
                certificateAccepted = eventArgs.Decision;
            }

            if (certificateAccepted == null)
            {
                // The injected verifier takes precedence over the one in the settings.
                if (certificateVerifier != null) {
                    certificateAccepted = certificateVerifier.Verify(socket, commonName, certificateChain);
                } else {
                    certificateAccepted = eventSource.SslSettings.SslServerCertificateVerifier.Verify(socket, commonName, certificateChain);
                }
            }

            // A rejection leaves the fingerprint cached before it in place; only one fingerprint
            // is kept.
            if (certificateAccepted.Value == TlsCertificateAcceptance.Accept)
                successfullyValidatedCertFingerPrint = certificateFingerPrint;

            return certificateAccepted.Value;
        }

        /// <summary>
        /// Exposes the base Result as Decision so that Verify can read the handler's choice after
        /// the event has run.
        /// </summary>
        private class ValidationArgs : SslCertificateValidationEventArgs
        {
            public ValidationArgs(TlsSocket tlsSocket, string commonName, SysCertificateChain certificateChain) : base(tlsSocket, commonName, certificateChain) { }

            public TlsCertificateAcceptance? Decision
            {
                get { return base.Result; }
            }
        }
    }
}
