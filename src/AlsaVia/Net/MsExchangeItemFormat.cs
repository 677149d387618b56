/*
 * Offers three item formats, with Mime as the zero default.
 */
namespace AlsaVia.Net;


public enum MsExchangeItemFormat
{
	Mime,
	Xml,
	Native
}
