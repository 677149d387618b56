using System;

namespace AlsaVia.Net
{
    [Flags]
    public enum FtpSecureUpgradeType
    {
        /// <summary>
        /// Preform the TLS protocol.
        /// </summary>
        TLS = 1,
        /// <summary>
        /// Preform the SSL protocol.
        /// </summary>
        SSL = 2,
        /// <summary>
        /// Any is 3, the union of TLS (1) and SSL (2).
        /// </summary>
        Any = 3,
        TumbleweedTunnel = 4
    }
}
