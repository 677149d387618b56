/*
 * Lists six item kinds, with Unknown as the zero default.
 */
namespace AlsaVia.Net;


public enum MsExchangeItemType
{
	Unknown,
	Message,
	Contact,
	CalendarItem,
	Task,
	Post,
	DistributionList
}
