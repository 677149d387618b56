namespace AlsaVia.Net
{
	/// <summary>
	/// A client whose TLS server certificates CertificateValidatorAdapter decides on: its SSL
	/// settings and its certificate validation event.
	/// </summary>
	internal interface ISslSettingsHost
	{
		SslSettings SslSettings { get; }

		bool HasValidatingCertificateHandler { get; }

		void OnValidatingCertificate(SslCertificateValidationEventArgs e);
	}
}
