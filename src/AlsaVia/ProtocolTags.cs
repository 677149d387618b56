/*
 * Groups tag names as string constants; because they are const, their values are copied into every
 * place that uses them.
 */
namespace AlsaVia
{
	internal class ProtocolTags
	{
		public const string InfoTag = "Info";
		public const string CommandTag = "Command";
		public const string ResponseTag = "Response";
		public const string BatchTag = "Batch";
		public const string ProxyTag = "Proxy";
		public const string TlsTag = "TLS";
		public const string SshTag = "SSH";
	} // ProtocolTags
}
