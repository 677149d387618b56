namespace AlsaVia.Net
{
	/// <summary>
	/// Gives the sockets a client makes the client's logger.
	/// </summary>
	internal static class SocketFactoryHelper
	{
		/// <summary>
		/// A proxy factory is copied with the logger set; other factories are returned as they are.
		/// </summary>
		public static ISocketFactory WithLogger(ISocketFactory factory, IVerboseLogger logger)
		{
			NetProxy proxy = factory as NetProxy;
			if (proxy == null || logger == null)
				return factory;
			proxy = proxy.Clone();
			proxy.LogWriter = logger;
			return proxy;
		}

		/// <summary>
		/// TLS parameters must allow at least one protocol version; T is the client's exception,
		/// made with (message, status).
		/// </summary>
		public static void ValidateTlsParameters<T>(TlsParameters parameters, object status) where T : System.Exception
		{
			if (parameters.Version == TlsVersion.None)
				throw (T)System.Activator.CreateInstance(typeof(T), "TLS/SSL parameters allow no protocol version.", status);
		}

		/// <summary>
		/// Reads the base64 JSON an XOAUTH2 server sends on failure: returns its "status" (null when
		/// there is none or the data is no base64) and gives the whole text as the message.
		/// </summary>
		public static string ParseOAuthError(string challenge, out string message)
		{
			string json;
			try
			{
				json = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(challenge));
			}
			catch (System.FormatException)
			{
				message = "XOAUTH2 authentication failed: " + challenge;
				return null;
			}
			message = "XOAUTH2 authentication failed: " + json;
			System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(json, "\"status\"\\s*:\\s*\"([^\"]*)\"");
			return match.Success ? match.Groups[1].Value : null;
		}
	}
}
