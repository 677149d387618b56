namespace AlsaVia.Net
{
    /// <summary>
    /// Specifies authentication method when connecting to a SMTP server.
    /// </summary>
    public enum SmtpAuthentication {
		/// <summary>
		/// An automatic selection of existing authentication method for the server.
		/// </summary>
		Auto,
		/// <summary>
		/// Specifies that the SMTP client will respond to any challenge with
		/// a base64 encoded response that contains the user credentials specified for the request.
		/// </summary>
		Plain,
		/// <summary>
		/// Specifies that the SMTP client will use the DIGEST-MD5 challenge-response
		/// mechanism as defined in RFC 2831 to authenticate the client.
		/// </summary>
		DigestMD5,
		/// <summary>
		/// Specifies that the SMTP client will use the HMAC-MD5 challenge-response
		/// mechanism as defined in RFC 2195 to authenticate the client.
		/// </summary>
		CramMD5,
		/// <summary>
		/// Specifies that the SMTP client will use the LOGIN authentication mechanism.
		/// </summary>
		Login,
		/// <summary>
		/// Specifies that the SMTP client will use NTLM authentication to exchange responses
		/// with the SMTP server based on the login credentials set by the client metcode.
		/// </summary>
		Ntlm = 7,
		/// <summary>
		/// Specifies that the SMTP client will use the GSSAPI authentication mechanism.
		/// Commonly known as Kerberos.
		/// </summary>
		GssApi = 9,
		/// <summary>
		/// Specifies that the SMTP client will use the OAuth2 authentication mechanism.
		/// </summary>
		OAuth20 = 10
	}
}
