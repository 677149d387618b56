using System;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	/// <summary>
	/// Raised to let the application decide on a server certificate: Accept or Reject sets the
	/// result; with neither, the configured validator decides.
	/// </summary>
	public class SslCertificateValidationEventArgs : EventArgs
	{
		private readonly TlsSocket socket;
		private readonly string commonName;
		private readonly SysCertificateChain certificateChain;
		private TlsCertificateAcceptance? result;

		public SslCertificateValidationEventArgs(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
		{
			this.socket = socket;
			this.commonName = commonName;
			this.certificateChain = certificateChain;
		}

		public TlsSocket Socket { get { return socket; } }

		public string CommonName { get { return commonName; } }

		public SysCertificateChain CertificateChain { get { return certificateChain; } }

		protected TlsCertificateAcceptance? Result { get { return result; } }

		public void Accept()
		{
			result = TlsCertificateAcceptance.Accept;
		}

		public void Reject(TlsCertificateAcceptance reason)
		{
			result = reason;
		}
	}
}
