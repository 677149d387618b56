namespace AlsaVia.Net
{
	/// <summary>
	/// Settings of one TLS negotiation. CommonName is the name the server certificate must carry
	/// (and the SNI name sent); CertificateVerifier decides on the server certificate (null: the
	/// standard chain and name check). Version Any lets the system choose; SslStream picks the
	/// cipher suite. CertificateRequestHandler gives the client certificate when the server asks
	/// for one (null: none is sent).
	/// </summary>
	public class TlsParameters
	{
		private string commonName;
		private IServerCertificateValidator certificateVerifier;
		private TlsVersion version = TlsVersion.Any;
		private TlsCipherSuite allowedSuites = TlsCipherSuite.All;
		private TlsOptions options;
		private TlsSession session;
		private IClientCertificateNeededHandler certificateRequestHandler;

		public string CommonName
		{
			get { return commonName; }
			set { commonName = value; }
		}

		public IServerCertificateValidator CertificateVerifier
		{
			get { return certificateVerifier; }
			set { certificateVerifier = value; }
		}

		public TlsVersion Version
		{
			get { return version; }
			set { version = value; }
		}

		public TlsCipherSuite AllowedSuites
		{
			get { return allowedSuites; }
			set { allowedSuites = value; }
		}

		public TlsOptions Options
		{
			get { return options; }
			set { options = value; }
		}

		public TlsSession Session
		{
			get { return session; }
			set { session = value; }
		}

		public IClientCertificateNeededHandler CertificateRequestHandler
		{
			get { return certificateRequestHandler; }
			set { certificateRequestHandler = value; }
		}

		public TlsParameters Clone()
		{
			return (TlsParameters)MemberwiseClone();
		}
	}
}
