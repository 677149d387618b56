using System.IO.Compression;

namespace AlsaVia
{
   /// <summary>
   /// Specifies types of debug messages.
   /// </summary>
   internal class LogCategories
	{
		/// <summary>
		/// A service message about component and code configuration.
		/// </summary>
		public const string InfoCategory = "Info";
		/// <summary>
		/// A message regarding a request sent by the client.
		/// </summary>
      public const string CommandCategory = "Command";
		/// <summary>
		/// A message regarding a response sent by the server.
		/// </summary>
		public const string ResponseCategory = "Response";
      /// <summary>
      /// A message sent or received in a batch.
      /// </summary>
      public const string BatchCategory = "Batch";
		/// <summary>
		/// A message conveyed by an application through the proxy.
		/// </summary>
		public const string ProxyCategory = "Proxy";
		/// <summary>
		/// A message sent or received on a secure (TLS) channel.
		/// </summary>
		public const string TlsCategory = "TLS";
      /// <summary>
      /// A message sent or received on a SSH channel.
      /// </summary>
      public const string SshCategory = "SSH";
   }
}
