/*
 * Abstract grouping root holding a sort direction; AggregateGroupBy and StandardGroupBy extend it.
 */
namespace AlsaVia.Exchange
{
    internal abstract class GroupByBase
    {
        public SortDirectionType Direction;
    }
}
