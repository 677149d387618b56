/*
 * Paging state with an untyped cursor, page index and size, a total count and several view
 * switches.
 */
namespace AlsaVia.Exchange
{
    internal class PagingOptions
    {
		/// <summary>
		/// Accepts any object; value types stored here are boxed.
		/// </summary>
		public object       Cursor;
        public int              PageIndex;
		public bool           HasMore;
		public int              PageSize;
		public bool           Sorted;
		public int              TotalCount;
		public bool           Filtered;
		public bool           Grouped;
		public bool           Expanded;
		public int              Depth;
		public bool           Reverse;
    }
}
