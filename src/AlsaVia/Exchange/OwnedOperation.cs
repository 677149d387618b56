/*
 * ExchangeOperation with an owner address and a label string.
 */
namespace AlsaVia.Exchange
{
    internal class OwnedOperation : ExchangeOperation
    {
        public EmailAddress Owner;
		public string      Label;
	}
}
