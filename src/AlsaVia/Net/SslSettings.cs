namespace AlsaVia.Net
{
	/// <summary>
	/// The TLS settings a client keeps (its settings classes derive from this), turned into
	/// TlsParameters for each negotiation.
	/// </summary>
	public class SslSettings
	{
		private IServerCertificateValidator serverCertificateVerifier = new StandardCertificateValidator();

		public bool SslAcceptAllCertificates { get; set; }

		public TlsVersion SslAllowedVersions { get; set; } = TlsVersion.Any;

		public TlsCipherSuite SslAllowedSuites { get; set; } = TlsCipherSuite.All;

		public string SslServerName { get; set; }

		public bool SslDoNotInsertEmptyFragment { get; set; }

		public bool SslReuseSessions { get; set; } = true;

		/// <summary>Asked for a client certificate when the server requests one (003's settings pass it on).</summary>
		public IClientCertificateNeededHandler SslClientCertificateRequestHandler { get; set; }

		/// <summary>
		/// Never null: assigning null restores the standard validator.
		/// </summary>
		public IServerCertificateValidator SslServerCertificateVerifier
		{
			get { return serverCertificateVerifier; }
			set { serverCertificateVerifier = value ?? new StandardCertificateValidator(); }
		}

		protected internal TlsParameters ToParameters()
		{
			TlsParameters parameters = new TlsParameters();
			parameters.CommonName = SslServerName;
			parameters.Version = SslAllowedVersions;
			parameters.AllowedSuites = SslAllowedSuites;
			parameters.CertificateRequestHandler = SslClientCertificateRequestHandler;
			parameters.CertificateVerifier = SslAcceptAllCertificates ? new AcceptAllValidator() : serverCertificateVerifier;
			TlsOptions options = TlsOptions.None;
			if (SslDoNotInsertEmptyFragment)
				options |= TlsOptions.DoNotInsertEmptyFragment;
			if (!SslReuseSessions)
				options |= TlsOptions.DoNotCacheSessions;
			parameters.Options = options;
			return parameters;
		}

		private sealed class AcceptAllValidator : IServerCertificateValidator
		{
			public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, AlsaVia.Security.SysCertificateChain certificateChain)
			{
				return TlsCertificateAcceptance.Accept;
			}
		}
	}
}
