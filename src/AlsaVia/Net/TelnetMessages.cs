using AlsaVia.Net;

namespace AlsaVia.Net
{
	/// <summary>
	/// Contains textual constants for error messages.
	/// </summary>
	static class TelnetMessages
	{
		#region Constants

		/// <summary>
		/// The error message triggered when already connected to the server.
		/// </summary>
		public const string AlreadyConnectedMessage = "Already connected to the server.";

		/// <summary>
		/// The error message triggered when the server doesn't support Telnet/SSL.
		/// </summary>
		public const string NoTelnetSslMessage = "Server doesn't support Telnet/SSL.";

		/// <summary>
		/// The error message triggered when unsupported TLS/SSL negotiation routine is used by server.
		/// </summary>
		public const string UnsupportedTlsMessage = "Server uses unsupported TLS/SSL negotiation routine.";

		/// <summary>
		/// The error message triggered when server doesn't accept TLS/SSL negotiation but might support it anyway.
		/// </summary>
		public const string TlsNegotiationRejectedMessage = "Server didn't accept TLS/SSL negotiation. Make sure your server supports Telnet/SSL in explicit security mode, or try using implicit security mode instead.";

		/// <summary>
		/// The error message triggered when operation times out while waiting for server response in explicit security mode.
		/// </summary>
		public const string ExplicitModeTimeoutMessage = "Timeout exceeded while waiting for server response. Make sure your server supports Telnet/SSL in explicit security mode, or try using implicit security mode instead.";

		/// <summary>
		/// The error message triggered when operation times out while waiting for server response in implicit security mode.
		/// </summary>
		public const string ImplicitModeTimeoutMessage = "Timeout exceeded while waiting for server response. Make sure your server supports Telnet/SSL in implicit security mode, or try using explicit security mode instead.";

		#endregion
	}
}
