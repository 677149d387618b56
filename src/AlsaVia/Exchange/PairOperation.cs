/*
 * ExchangeOperation carrying a key string and a value string.
 */
namespace AlsaVia.Exchange
{
    internal class PairOperation : ExchangeOperation
    {
		public string Key;
		public string Value;
	}
}
