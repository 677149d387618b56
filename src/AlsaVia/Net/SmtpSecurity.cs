namespace AlsaVia.Net
{
    /// <summary>
    /// Specifies connection security.
    /// </summary>
    public enum SmtpSecurity {
		/// <summary>
		/// Unsecure connection.
		/// </summary>
		Unsecure,
		/// <summary>
		/// Secure, SSL connection started from the beginning via implicit means i.e. different port number.
		/// </summary>
		Implicit,
		/// <summary>
		/// Secure, SSL connection established by issuing the STARTTLS SMTP command.
		/// </summary>
		Explicit,
		/// <summary>
		/// <see cref="Explicit"/> alias. Some servers can verify STARTTLS better by using different naming.
		/// </summary>
		Secure = Explicit
	}
}
