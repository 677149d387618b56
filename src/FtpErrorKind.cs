/// <summary>
/// Classifies FTP failures, from connection and login state through protocol, TLS and proxy errors,
/// with None at 0.
/// </summary>
internal enum FtpErrorKind
{
    None = 0,
    ConnectionClosed = 1,
    Timeout = 2,
    ProtocolError = 3,
    ServerError = 4,
    NotConnected = 5,
    NotLoggedIn = 6,
    AlreadyConnected = 7,
    AlreadyLoggedIn = 8,
    Aborted = 9,
    TransferFailed = 10,
    InvalidResponse = 11,
    TlsFailure = 12,
    ProxyFailure = 13,
    NameResolutionFailure = 14,
    ConnectFailure = 15,
    ReceiveFailure = 16,
    SendFailure = 17,
    Unknown = 18
}
