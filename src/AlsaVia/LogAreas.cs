/*
 * Seven constant area names, usable as the area string passed to the logger Write methods.
 */
namespace AlsaVia
{
	internal class LogAreas
	{
		public const string InfoArea="Info";

		public const string CommandArea="Command";

		public const string ResponseArea="Response";

		public const string BatchArea="Batch";

		public const string ProxyArea="Proxy";

		public const string TlsArea="TLS";

		public const string SshArea="SSH";
	}
}
