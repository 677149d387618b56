/*
 * RangeBase variant adding a RestrictionHolder and a base point; IndexRange uses an int index
 * instead.
 */
namespace AlsaVia.Exchange
{
    internal class IndexedRange : RangeBase
    {
        public RestrictionHolder Paging;
        public IndexBasePointType BasePoint;
    }
}
