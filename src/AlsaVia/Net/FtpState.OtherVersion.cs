/*
 * Client lifecycle states, from Disconnected through Ready and busy states to Disposed.
 */
namespace AlsaVia.Net
{
    public enum FtpState
    {
        Disconnected,
        Connecting,
        Ready,
        Sending,
        Reading,
        Processing,
        Disposed
    }
}
