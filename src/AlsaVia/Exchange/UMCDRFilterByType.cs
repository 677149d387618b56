/*
 * Lists two ways to filter records, by user or by date.
 */
namespace AlsaVia.Exchange;


internal enum UMCDRFilterByType
{
	FilterByUser,
	FilterByDate
}
