/*
 * ExchangeOperation carrying one value string.
 */
namespace AlsaVia.Exchange
{
    internal class SimpleOperation : ExchangeOperation
    {
		public string Value;
	}
}
