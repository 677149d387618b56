/*
 * ExchangeOperation with one key string; PairOperation holds a key and a value instead.
 */
namespace AlsaVia.Exchange
{
	internal class KeyOperation : ExchangeOperation
    {
		public string Key;
	}
}
