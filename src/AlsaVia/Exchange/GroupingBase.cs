/*
 * Concrete ItemReference3 subclass; EmptyGrouping, FieldGrouping and RangeGrouping extend it, and
 * GroupingSpec stores an array.
 */
namespace AlsaVia.Exchange
{
    internal class GroupingBase : ItemReference3
    {
	}
}
