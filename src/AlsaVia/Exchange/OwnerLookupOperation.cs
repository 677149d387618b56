/*
 * ExchangeOperation holding one owner address, shaped like OwnerCheckOperation.
 */
namespace AlsaVia.Exchange
{
    internal class OwnerLookupOperation : ExchangeOperation
    {
        public EmailAddress Owner;
	}
}
