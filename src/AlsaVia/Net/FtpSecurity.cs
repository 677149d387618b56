/*
 * Security modes; Secure shares the value 2 with Explicit, so the two compare equal.
 */
namespace AlsaVia.Net
{
    public enum FtpSecurity
    {
        Unsecure,
        Implicit,
        Explicit,
        Secure = 2,
        TumbleweedTunnel = 3
    }
}
