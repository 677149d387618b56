/*
 * Offers two body formats, with Text as the zero default.
 */
namespace AlsaVia.Net;


public enum MsExchangeBodyFormat
{
	Text,
	Html
}
