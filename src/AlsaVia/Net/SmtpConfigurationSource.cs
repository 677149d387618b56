namespace AlsaVia.Net
{
    /// <summary>
    /// Specifies SMTP configuration source.
    /// </summary>
    public enum SmtpConfigurationSource {
		/// <summary>
		/// Configuration will be created empty or as specified in constructor.
		/// </summary>
		Empty,
		/// <summary>
		/// Configuration will be read from configuration file.
		/// </summary>
		ConfigFile
	}
}
