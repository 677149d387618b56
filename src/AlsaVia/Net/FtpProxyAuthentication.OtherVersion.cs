/*
 * Authentication schemes a proxy may require.
 */
namespace AlsaVia.Net
{
    public enum FtpProxyAuthentication
    {
        Basic,
        Ntlm,
        Digest
    }
}
