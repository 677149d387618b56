/*
 * Tells whether an index counts from the Beginning or from the End.
 */
namespace AlsaVia.Net;


public enum MsExchangeIndexOrigin
{
	Beginning,
	End
}
