/*
 * Decides whether a TLS server certificate is accepted, remembering the last accepted leaf
 * certificate and common name so that an identical repeat is accepted at once. A fresh decision
 * comes first from the accept-all setting, then from a raised validation event, and only if
 * neither gives an answer, from the supplied verifier or, when that is null, the verifier in the
 * settings.
 */
using System;
using AlsaVia.Net;
using AlsaVia.Security.Certificates;

namespace AlsaVia.Internal
{
    internal class NeverThrowVerify : ICertificateVerifier
    {
        private readonly TlsCurlClientCertificates _tlsClientCertificates;
        private readonly ICertificateVerifier _verifier;
        private string _last;
        private string _lastCommonName;

        public NeverThrowVerify(TlsCurlClientCertificates tlsClientCertificates, ICertificateVerifier verifier)
        {
            _tlsClientCertificates = tlsClientCertificates;
            _verifier = verifier;
        }

        public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, CertificateChain certificateChain)
        {
            // The cache key is the leaf's raw bytes written as dash-separated hex, e.g. the bytes
            // 0A FF give "0A-FF".
            var cHash = BitConverter.ToString(certificateChain.LeafCertificate.GetRawCertData());
            if (_last != null && _last == cHash && string.Equals(_lastCommonName, commonName, StringComparison.Ordinal))
            {
                return TlsCertificateAcceptance.Accept;
            }

            TlsCertificateAcceptance? acceptance = null;
            if (_tlsClientCertificates.Settings.SslAcceptAllCertificates)
            {
                acceptance = TlsCertificateAcceptance.Accept;
            }
            else if (_tlsClientCertificates.AddValidationHandler)
            {
                var evt = new Ev(socket, commonName, certificateChain);
                _tlsClientCertificates.Raise(evt);
                // Res stays null when no handler set a result, which passes the decision on to the
                // verifiers below.
                acceptance = evt.Res;
            }

            if (!acceptance.HasValue)
            {
                if (_verifier != null)
                {
                    acceptance = _verifier.Verify(socket, commonName, certificateChain);
                }
                else
                {
                    acceptance = _tlsClientCertificates.Settings.SslServerCertificateVerifier.Verify(socket, commonName, certificateChain);
                }
            }

            // Only an acceptance is cached; a rejection leaves the earlier pair in place.
            if (acceptance == TlsCertificateAcceptance.Accept)
            {
                _last = cHash;
                _lastCommonName = commonName;
            }

            return acceptance.Value;
        }

        private class Ev : SslCertificateValidationEventArgs
        {
            public TlsCertificateAcceptance? Res { get { return Result; } }

            public Ev(TlsSocket ssl, string name, CertificateChain cert) : base(ssl, name, cert)
            {
            }
        }
    }
}
