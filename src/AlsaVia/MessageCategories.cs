/*
 * String constants naming message categories. Being const, their values are compiled into every
 * caller that uses them.
 */
namespace AlsaVia
{
    internal class MessageCategories
    {
        public const string CategoryInfo = "Info";
        public const string CategoryCommand = "Command";
        public const string CategoryResponse = "Response";
        public const string CategoryBatch = "Batch";

        public const string CategoryProxy = "Proxy";
        public const string CategoryTLS = "TLS";
        public const string CategorySSH = "SSH";
    }
}
