/*
 * Operation with To and Cc ItemIdentity arrays plus an ExtendedPropertyPath array.
 */
namespace AlsaVia.Exchange
{
    internal class MultiListOperation : ExchangeOperation
    {
        public ItemIdentity[]  To;
        public ItemIdentity[]  Cc;
        public ExtendedPropertyPath[] Items;
    }
}
