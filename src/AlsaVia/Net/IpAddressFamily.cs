/*
 * Names the IPv4 (0) and IPv6 (1) address families.
 */
namespace AlsaVia.Net
{
    internal enum IpAddressFamily
    {
        InterNetwork = 0,
        InterNetworkV6 = 1
    }
}
