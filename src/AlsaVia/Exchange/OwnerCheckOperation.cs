/*
 * ExchangeOperation with one owner address; OwnerLookupOperation and OwnerRefreshOperation share
 * this shape.
 */
namespace AlsaVia.Exchange
{
    internal class OwnerCheckOperation : ExchangeOperation
    {
        public EmailAddress Owner;
	}
}
