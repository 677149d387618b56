/*
 * States in the client's lifecycle, from Disconnected through the sending, reading and processing
 * phases to Disposed.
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
