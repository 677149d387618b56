/*
 * Secure upgrade types as flags; Any (3) sets both TLS and SSL.
 */
namespace AlsaVia.Net
{
    using System;

    [Flags]
    public enum FtpSecureUpgradeType
    {
        TLS = 1,
        SSL = 2,
        Any = TLS | SSL,
        TumbleweedTunnel = 4
    }
}
