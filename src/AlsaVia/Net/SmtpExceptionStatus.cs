namespace AlsaVia.Net
{
    /// <summary>
    /// Specifies SMTP exception status.
    /// </summary>
    public enum SmtpExceptionStatus {
		/// <summary>
		/// <see cref="SmtpClient">Client</see> is not connected.
		/// </summary>
		ConnectFailure,
		/// <summary>
		/// A connection was made then closed without proper <see cref="SmtpState">shutdown</see>.
		/// </summary>
		ConnectionClosed,
		/// <summary>
		/// Error was made (also leaves inconsistent connections un-closed).
		/// </summary>
		SocketError,
		/// <summary>
		/// Resolving process couldn't determine valid IP/port from given host name.
		/// </summary>
		NameResolutionFailure,		
		/// <summary>
		/// There is a pending operation.
		/// </summary>
		Pending,
		/// <summary>
		/// Server has violating SMTP protocol traffic.
		/// </summary>
		ProtocolError,
		/// <summary>
		/// Proxy couldn't resolve host.
		/// </summary>
		ProxyNameResolutionFailure,
		/// <summary>
		/// Resource has been closed.
		/// </summary>
		ReceiveFailure,
		/// <summary>
		/// Resource has been aborted.
		/// </summary>
		OperationAborted,
		/// <summary>
		/// Couldn't determine what happened.
		/// </summary>
		UnclassifiableError,
		/// <summary>
		/// SendFailure and ServerProtocolViolation sit between UnclassifiableError and Timeout, so
		/// adding members anywhere before them changes every later implicit value.
		/// </summary>
		SendFailure,
		/// <summary>
		/// Values are implicit, so this one equals 11 as the twelfth member.
		/// </summary>
		ServerProtocolViolation,
		/// <summary>
		/// Operation has timed out.
		/// </summary>
		Timeout,
		/// <summary>
		/// Unknown.
		/// </summary>
		AsyncError,
		/// <summary>
		/// Operation has failed.
		/// </summary>
		OperationFailure		
	}
}
