/*
 * Holds constant category names for log output: info, commands, responses, batch operations,
 * proxy, TLS and SSH.
 */
namespace AlsaVia
{
    internal class LogCategories
    {
        public const string InfoCategory = "Info";
        public const string CommandCategory = "Command";
        public const string ResponseCategory = "Response";
        public const string BatchCategory = "Batch";
        public const string ProxyCategory = "Proxy";
        public const string TlsCategory = "TLS";
        public const string SshCategory = "SSH";
    }
}
