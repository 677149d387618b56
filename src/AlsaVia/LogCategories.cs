namespace AlsaVia
{
    /// <summary>
    /// Provides constants for category names.
    /// </summary>
    internal class LogCategories
    {
        /// <summary>
        /// Informative category.
        /// </summary>
        public const string InfoCategory = "Info";

        /// <summary>
        /// Command category.
        /// </summary>
        public const string CommandCategory = "Command";

        /// <summary>
        /// Response category.
        /// </summary>
        public const string ResponseCategory = "Response";

        /// <summary>
        /// Batch file processing category.
        /// </summary>
        public const string BatchCategory = "Batch";

        /// <summary>
        /// Proxy category.
        /// </summary>
        public const string ProxyCategory = "Proxy";

        /// <summary>
        /// TLS category.
        /// </summary>
        public const string TlsCategory = "TLS";

        /// <summary>
        /// SSH category.
        /// </summary>
        public const string SshCategory = "SSH";
    }
}
