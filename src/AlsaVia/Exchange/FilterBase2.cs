/*
 * Concrete ItemReference3 subclass with no fields of its own; CompareFilter, ContainsFilter2 and
 * ExistsFilter2 build on it.
 */
namespace AlsaVia.Exchange
{
    internal class FilterBase2 : ItemReference3
    {
	}
}
