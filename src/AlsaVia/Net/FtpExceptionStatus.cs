/*
 * Classifies why an FTP operation failed: connecting, name resolution, sending or receiving,
 * protocol errors, timeouts and aborts, with Pending and OperationFailure as further cases.
 */
namespace AlsaVia.Net
{
    public enum FtpExceptionStatus
    {
        ConnectFailure,
        ConnectionClosed,
        SocketError,
        NameResolutionFailure,
        Pending,
        ProtocolError,
        ProxyNameResolutionFailure,
        ReceiveFailure,
        OperationAborted,
        UnclassifiableError,
        SendFailure,
        ServerProtocolViolation,
        Timeout,
        AsyncError,
        OperationFailure
    }
}
