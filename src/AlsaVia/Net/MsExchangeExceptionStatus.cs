/*
 * Numbers the first seven statuses 0 to 6, then UnclassifiableError is 8, so no member has value 7
 * and the rest run 9 to 15.
 */
namespace AlsaVia.Net;


public enum MsExchangeExceptionStatus
{
	ConnectFailure,
	ConnectionClosed,
	SocketError,
	NameResolutionFailure,
	Pending,
	ProtocolError,
	ProxyNameResolutionFailure,
	UnclassifiableError = 8,
	ServerProtocolViolation,
	Timeout,
	AsyncError,
	LoginRequired,
	OperationFailure,
	ParsingError,
	UnexpectedResponse
}
