/*
 * ExchangeOperation with one MessageDetails target; despite the name it does not derive from
 * ItemOperation.
 */
namespace AlsaVia.Exchange
{
    internal class ItemOperation2 : ExchangeOperation
    {
        public MessageDetails Target;
    }
}
