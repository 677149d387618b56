/*
 * Derives from CompositeFilter and adds no members of its own.
 */
namespace AlsaVia.Exchange
{
    internal class GetItemResponse : CompositeFilter
    {
    }
}
