/*
 * Lists three importance levels, with Normal as the zero default.
 */
namespace AlsaVia.Net;


public enum MsExchangeItemImportance
{
	Normal,
	Low,
	High
}
