namespace AlsaVia
{
	/// <summary>
	/// Supported debug areas.
	/// </summary>
	internal class ProtocolMessageTypes
	{
		/// <summary>
		/// Area identifier.
		/// </summary>
		public const string MessageInfo = "Info";

		/// <summary>
		/// Area identifier.
		/// </summary>
		public const string MessageCommand = "Command";

		/// <summary>
		/// Area identifier.
		/// </summary>
		public const string MessageResponse = "Response";

		/// <summary>
		/// Area identifier.
		/// </summary>
		public const string MessageBatch = "Batch";

		/// <summary>
		/// Area identifier.
		/// </summary>
		public const string MessageProxy = "Proxy";

		/// <summary>
		/// Area identifier.
		/// </summary>
		public const string MessageTls = "TLS";

		/// <summary>
		/// Area identifier.
		/// </summary>
		public const string MessageSsh = "SSH";
	}
}
