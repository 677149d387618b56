/*
 * Decides whether a server's TLS certificate is accepted, and remembers the last accepted leaf
 * certificate so that an identical one is later accepted without another check. Verify asks three
 * sources in turn: the session's accept-all setting, the session's validation event, and then a
 * verifier, which is the one passed in or else the session settings' one. Only an Accept result
 * updates the remembered certificate.
 */
using System;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	internal class CachingCertificateValidator : IServerCertificateValidator
	{
		/// <summary>
		/// Exposes the result set by the session's event handlers as a nullable value, so that no
		/// answer (null) can be told apart from an explicit decision.
		/// </summary>
		private class CertificateValidationArgs : SslCertificateValidationEventArgs
		{
			public TlsCertificateAcceptance? AcceptanceResult
			{
				get
				{
					return base.Result;
				}
			}

			public CertificateValidationArgs(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
				: base(socket, commonName, certificateChain)
			{
			}
		}

		private readonly IFtpSession session;

		private readonly IServerCertificateValidator customVerifier;

		/// <summary>
		/// Hex text of the leaf certificate's raw bytes from the last Accept, or null until one is
		/// accepted. A rejection leaves it as it was.
		/// </summary>
		private string lastAcceptedCertificate;

		public CachingCertificateValidator(IFtpSession session, IServerCertificateValidator customVerifier)
		{
			this.session = session;
			this.customVerifier = customVerifier;
		}

		public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
		{
			string text = BitConverter.ToString(certificateChain.LeafCertificate.GetRawCertData());
			// Only the single most recent accepted certificate is remembered, so a different
			// certificate in between causes the full check to run again.
			if (lastAcceptedCertificate != null && lastAcceptedCertificate == text)
			{
				return TlsCertificateAcceptance.Accept;
			}
			TlsCertificateAcceptance? nullable = null;
			// Order of sources: the accept-all setting first, then the session event, which is
			// raised once the control channel is secured or being secured (its own handshake). If
			// neither gives an answer, the custom verifier or the settings' verifier decides.
			if (session.SslSettings.SslAcceptAllCertificates)
			{
				nullable = TlsCertificateAcceptance.Accept;
			}
			else if (session.IsControlChannelSecure)
			{
				CertificateValidationArgs e = new CertificateValidationArgs(socket, commonName, certificateChain);
				session.ValidateCertificate(e);
				nullable = e.AcceptanceResult;
			}
			if (!nullable.HasValue)
			{
				nullable = ((customVerifier == null) ? new TlsCertificateAcceptance?(session.SslSettings.SslServerCertificateVerifier.Verify(socket, commonName, certificateChain)) : new TlsCertificateAcceptance?(customVerifier.Verify(socket, commonName, certificateChain)));
			}
			if (nullable.Value == TlsCertificateAcceptance.Accept)
			{
				lastAcceptedCertificate = text;
			}
			return nullable.Value;
		}
	}
}
