/*
 * Derives an Exchange release and a display name from a server's version number, and maps that
 * release to the schema version used in requests. The constructor classifies the version once with
 * GetExchangeVersion and stores the result. Both the product name and ToExchangeVersionType read
 * that stored release rather than the raw number. A major number above 15 becomes
 * Exchange2016Later, and any other unmatched major becomes ExchangeUnknown, so neither fails
 * construction.
 */
using System;
using AlsaVia.Exchange;

namespace AlsaVia.Net
{
    /// <summary>
    /// Holds information about an Exchange server.
    /// </summary>
    /// <example>
    /// <code>
    /// MsExchangeServerInfo info = mail.GetServerInfo();
    /// Console.WriteLine(info.Version + ": " + info.ProductName);
    ///
    /// // Output:
    /// // 14.0.913.0: Exchange 2010
    /// </code>
    /// </example>
    public class MsExchangeServerInfo
    {
        Version version;
        string productName;
        ServerVersion exchangeVersion;

        internal MsExchangeServerInfo(Version version)
        {
            Version = version;
            // Must run before ProductName is set, because GetProductName reads the ExchangeVersion
            // property. A null version throws NullReferenceException inside GetExchangeVersion.
            ExchangeVersion = GetExchangeVersion(version);
            ProductName = GetProductName(ExchangeVersion);
        }

        /// <summary>
        /// Gets exchange server version.
        /// </summary>
        public Version Version
        {
            get { return version; }
            private set { version = value; }
        }

        /// <summary>
        /// Gets exchange server product name.
        /// </summary>
        public string ProductName
        {
            get { return productName; }
            private set { productName = value; }
        }

        /// <exclude />
        internal ServerVersion ExchangeVersion
        {
            get { return exchangeVersion; }
            private set { exchangeVersion = value; }
        }

        /// <summary>
        /// Every ServerVersion that GetExchangeVersion can return has a name here; the default is
        /// hit only for values outside that set.
        /// </summary>
        static string GetProductName(ServerVersion exchangeVersion)
        {
            switch (exchangeVersion)
            {
                case ServerVersion.Exchange2016Later:
                    return "Exchange (unknown later than 2013)";
                case ServerVersion.ExchangeUnknown:
                    return "Exchange (unknown)";
                case ServerVersion.Exchange2007:
                    return "Exchange 2007";
                case ServerVersion.Exchange2007_SP1:
                    return "Exchange 2007 SP1";
                case ServerVersion.Exchange2007_SP2:
                    return "Exchange 2007 SP2";
                case ServerVersion.Exchange2007_SP3:
                    return "Exchange 2007 SP3";
                case ServerVersion.Exchange2010:
                    return "Exchange 2010";
                case ServerVersion.Exchange2010_SP1:
                    return "Exchange 2010 SP1";
                case ServerVersion.Exchange2010_SP2:
                    return "Exchange 2010 SP2";
                case ServerVersion.Exchange2010_SP3:
                    return "Exchange 2010 SP3";
                case ServerVersion.Exchange2013:
                    return "Exchange 2013";
                case ServerVersion.Exchange2013_SP1:
                    return "Exchange 2013 SP1";
                case ServerVersion.Exchange2016:
                    return "Exchange 2016";
                default:
                    throw new ArgumentOutOfRangeException("Unsupported Exchange version.");
            }
        }

        /// <summary>
        /// Dispatches on Major, then on Minor. Major 8 is the 2007 line, 14 is the 2010 line, and
        /// 15 splits into 2013 and 2016. Within each line, a minor number above the listed ones
        /// falls to the last release, so 14.3 gives Exchange2010_SP3 and 8.5 gives
        /// Exchange2007_SP3.
        /// </summary>
        static ServerVersion GetExchangeVersion(Version version)
        {
            switch (version.Major)
            {
                case 14:
                    switch (version.Minor)
                    {
                        case 0:
                            return ServerVersion.Exchange2010;
                        case 1:
                            return ServerVersion.Exchange2010_SP1;
                        case 2:
                            return ServerVersion.Exchange2010_SP2;
                        default:
                            return ServerVersion.Exchange2010_SP3;
                    }

                case 15:
                    switch (version.Minor)
                    {
                        case 0:
                            // Within 15.0, build 847 separates SP1 from the base release: 15.0.847
                            // gives Exchange2013_SP1 and 15.0.846 gives Exchange2013. A Version
                            // built without a build part has Build -1, so a plain 15.0 is
                            // classified as Exchange2013.
                            return version.Build >= 847
                                ? ServerVersion.Exchange2013_SP1
                                : ServerVersion.Exchange2013;

                        case 1:
                            return ServerVersion.Exchange2016;

                        default:
                            return ServerVersion.Exchange2016;
                    }

                case 8:
                    switch (version.Minor)
                    {
                        case 0:
                            return ServerVersion.Exchange2007;
                        case 1:
                            return ServerVersion.Exchange2007_SP1;
                        case 2:
                            return ServerVersion.Exchange2007_SP2;
                        default:
                            return ServerVersion.Exchange2007_SP3;
                    }
            }

            // Reached only when Major is not 8, 14 or 15. Any larger major becomes
            // Exchange2016Later, and any smaller one, such as 9 to 13, becomes ExchangeUnknown.
            if (version.Major > 15)
            {
                return ServerVersion.Exchange2016Later;
            }

            return ServerVersion.ExchangeUnknown;
        }

        /// <summary>
        /// Picks the schema version sent with requests, merging releases that share one. The 2007
        /// service packs all use Exchange2007_SP1, 2010 SP2 and SP3 use Exchange2010_SP2, and 2013
        /// SP1, 2016 and anything later use Exchange2013_SP1. An unknown release falls back to
        /// Exchange2007.
        /// </summary>
        internal ExchangeVersionType ToExchangeVersionType()
        {
            switch (ExchangeVersion)
            {
                case ServerVersion.Exchange2016Later:
                    return ExchangeVersionType.Exchange2013_SP1;
                case ServerVersion.ExchangeUnknown:
                    return ExchangeVersionType.Exchange2007;
                case ServerVersion.Exchange2007:
                    return ExchangeVersionType.Exchange2007;
                case ServerVersion.Exchange2007_SP1:
                case ServerVersion.Exchange2007_SP2:
                case ServerVersion.Exchange2007_SP3:
                    return ExchangeVersionType.Exchange2007_SP1;
                case ServerVersion.Exchange2010:
                    return ExchangeVersionType.Exchange2010;
                case ServerVersion.Exchange2010_SP1:
                    return ExchangeVersionType.Exchange2010_SP1;
                case ServerVersion.Exchange2010_SP2:
                case ServerVersion.Exchange2010_SP3:
                    return ExchangeVersionType.Exchange2010_SP2;
                case ServerVersion.Exchange2013:
                    return ExchangeVersionType.Exchange2013;
                case ServerVersion.Exchange2013_SP1:
                    return ExchangeVersionType.Exchange2013_SP1;
                case ServerVersion.Exchange2016:
                    return ExchangeVersionType.Exchange2013_SP1;
                default:
                    throw new ArgumentOutOfRangeException("Unsupported Exchange version.");
            }
        }
    }
}
