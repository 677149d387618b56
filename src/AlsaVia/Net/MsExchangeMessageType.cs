/*
 * Numbers four message kinds from Unknown as 0, and Item is set apart as -1.
 */
namespace AlsaVia.Net;


public enum MsExchangeMessageType
{
	Unknown,
	Message,
	MeetingRequest,
	MeetingResponse,
	MeetingCancellation,
	Item = -1
}
