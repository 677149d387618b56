/*
 * ExchangeOperation subclass with no members; like NoOpOperation and DefaultOperation, only its
 * type distinguishes it.
 */
namespace AlsaVia.Exchange
{
    internal class EmptyOperation : ExchangeOperation
    {
    }
}
