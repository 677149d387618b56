/*
 * Gives three flag states, with None as the zero default.
 */
namespace AlsaVia.Net;


public enum MsExchangeFlagStatus
{
	None,
	Completed,
	Flagged
}
