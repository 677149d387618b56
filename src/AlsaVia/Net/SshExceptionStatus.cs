/*
 * Names the categories of failure that an SSH error can report, from connection and protocol
 * faults to name resolution and aborted operations.
 */
namespace AlsaVia.Net
{
	public enum SshExceptionStatus
	{
		/// <summary>
		/// UnclassifiableError is 0, the default status.
		/// </summary>
		UnclassifiableError,
		ConnectFailure,
		ConnectionClosed,
		ProtocolError,
		UnexpectedMessage,
		Timeout,
		OperationFailure,
		PasswordChangeRequired,
		SocketError,
		NameResolutionFailure,
		ProxyNameResolutionFailure,
		OperationAborted,
		AsyncError
	}
}
