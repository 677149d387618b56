/*
 * Lists grouping levels, Day, Month or Total, with Day as the zero default.
 */
namespace AlsaVia.Exchange;


internal enum UMCDRGroupByType
{
	Day,
	Month,
	Total
}
