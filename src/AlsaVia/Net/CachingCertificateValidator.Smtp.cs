/*
 * Decides whether a server's TLS certificate is accepted, and remembers the last accepted leaf
 * certificate so that the same certificate is accepted at once next time. Otherwise the accept-all
 * setting is checked first, then the owner's validation event if it is enabled. Only when neither
 * gives an answer does it ask the custom verifier, or failing that the verifier in the owner's SSL
 * settings.
 */
using System;

namespace AlsaVia.Net
{
	internal class CachingCertificateValidator : IServerCertificateValidator
	{
		private readonly ISslCertificateValidator owner;

		private readonly IServerCertificateValidator customVerifier;

		/// <summary>
		/// Holds the hyphenated hex of the last accepted leaf certificate. Only one is kept, and
		/// each new acceptance replaces it.
		/// </summary>
		private string acceptedCertificateData;

		public CachingCertificateValidator(ISslCertificateValidator owner, IServerCertificateValidator customVerifier)
		{
			this.owner = owner;
			this.customVerifier = customVerifier;
		}

		public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, AlsaVia.Security.SysCertificateChain certificateChain)
		{

			// BitConverter produces text like "30-82-...", which is compared as a plain string.
			string text = BitConverter.ToString(certificateChain.LeafCertificate.GetRawCertData());
			if (this.acceptedCertificateData != null && this.acceptedCertificateData == text)
			{
				return TlsCertificateAcceptance.UserDeclared;
			}

			TlsCertificateAcceptance? result;


			result = null;

			if (this.owner.CurrentSslSettings.SslAcceptAllCertificates)
			{
				result = TlsCertificateAcceptance.UserDeclared;
			}
			else if (this.owner.IsEnabled)
			{
				CertificateValidationArgs sslCertificateValidationEventArgs = new CertificateValidationArgs(socket, commonName, certificateChain);

				this.owner.ValidateCertificate(sslCertificateValidationEventArgs);
				// A null Acceptance means the event handlers made no decision, so the verifier
				// fallback below still runs.
				result = sslCertificateValidationEventArgs.Acceptance;
			}
			if (result == null)
			{
				if (this.customVerifier != null)
				{
					result = new TlsCertificateAcceptance?(this.customVerifier.Verify(socket, commonName, certificateChain));
				}
				else
				{
					result = new TlsCertificateAcceptance?(this.owner.CurrentSslSettings.SslServerCertificateVerifier.Verify(socket, commonName, certificateChain));
				}
			}


			// Only UserDeclared outcomes are cached; any other result leaves the previous entry in
			// place.
			if (result.Value == TlsCertificateAcceptance.UserDeclared)
			{
				this.acceptedCertificateData = text;
			}
			return result.Value;

		}

        private class CertificateValidationArgs : SslCertificateValidationEventArgs
        {
            public CertificateValidationArgs(TlsSocket socket, string commonName, AlsaVia.Security.SysCertificateChain certificateChain) 
                : base(socket, commonName, certificateChain)
            {
            }

            /// <summary>
            /// Exposes the base Result so the enclosing class can read the handlers' decision.
            /// </summary>
            public TlsCertificateAcceptance? Acceptance
            {
                get
                {
                    return base.Result;
                }
            }
        }
	}
}
