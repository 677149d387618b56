/*
 * ExchangeOperation holding an array of ExtendedPropertyPath items, null until assigned.
 */
namespace AlsaVia.Exchange
{
    internal class ListOperation : ExchangeOperation
    {
        public ExtendedPropertyPath[] Items;
    }
}
