/*
 * Proxy kinds: SOCKS variants, HTTP CONNECT and several FTP proxy login styles.
 */
namespace AlsaVia.Net
{
    public enum FtpProxyType
    {
        None,
        Socks4,
        Socks4a,
        Socks5,
        HttpConnect,
        FtpSite,
        FtpUser,
        FtpOpen,
        FtpDoubleLogin
    }
}
