/*
 * Authentication schemes for a proxy: Basic, NTLM or Digest.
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
