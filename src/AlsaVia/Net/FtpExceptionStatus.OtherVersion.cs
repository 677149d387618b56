/*
 * Broad causes of a failure, covering connection, name resolution, send, receive, protocol,
 * timeout and async errors. The values are implicit, counting up from ConnectFailure at 0.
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
