/*
 * FilterBase subclass adding one property path named Item.
 */
namespace AlsaVia.Exchange
{
    internal class SingleItemRequest : FilterBase
    {
        public PropertyPath Item;
    }
}
