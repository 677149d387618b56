namespace AlsaVia.Net
{
	/// <summary>
	/// Public failure classifications numbered from 0, with UnclassifiableError first and
	/// AsyncError last at 10.
	/// </summary>
	public enum NetConnectionExceptionStatus
	{
		UnclassifiableError,
		OperationFailure,
		ConnectFailure,
		ConnectionClosed,
		SocketError,
		NameResolutionFailure,
		ProtocolError,
		OperationAborted,
		ServerProtocolViolation,
		Timeout,
		AsyncError
	}
}
