/*
 * ExchangeOperation holding one owner address; only its type separates it from the check and
 * lookup variants.
 */
namespace AlsaVia.Exchange
{
    internal class OwnerRefreshOperation : ExchangeOperation
    {
        public EmailAddress Owner;
	}
}
