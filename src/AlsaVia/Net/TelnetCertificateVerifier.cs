using System;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	/// <summary>
	/// Verifies the server certificate with the verifier it wraps, then lets Telnet's
	/// ValidatingCertificate handlers accept or reject it.
	/// </summary>
	internal class TelnetCertificateVerifier : IServerCertificateValidator
	{
		private readonly ISslCertificateHandler handler;
		private readonly IServerCertificateValidator inner;

		public TelnetCertificateVerifier(ISslCertificateHandler handler, IServerCertificateValidator inner)
		{
			this.handler = handler;
			this.inner = inner;
		}

		public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
		{
			TlsCertificateAcceptance result = inner != null ? inner.Verify(socket, commonName, certificateChain) : TlsCertificateAcceptance.Accept;
			if (!handler.AllowsSsl)
				return result;
			var e = new ValidationEventArgs(socket, commonName, certificateChain, result);
			handler.ValidateCertificate(e);
			return e.Outcome;
		}

		private sealed class ValidationEventArgs : SslCertificateValidationEventArgs
		{
			public ValidationEventArgs(TlsSocket socket, string commonName, SysCertificateChain chain, TlsCertificateAcceptance initial)
				: base(socket, commonName, chain)
			{
				if (initial == TlsCertificateAcceptance.Accept)
					Accept();
				else
					Reject(initial);
			}

			public TlsCertificateAcceptance Outcome
			{
				get { return Result ?? TlsCertificateAcceptance.Other; }
			}
		}
	}
}
