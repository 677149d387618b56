/*
 * Extends ResponseBase with an array of RuleFolder ids plus paging figures and completeness
 * switches.
 */
namespace AlsaVia.Exchange
{
    internal class ItemIdListResponse : ResponseBase
    {
        public RuleFolder[] ItemIds;
        /// <summary>
        /// Stored independently, so it need not match ItemIds.Length.
        /// </summary>
        public int                TotalItems;
		public bool             HasMore;
		public int                Offset;
		public bool             IsSorted;
		public int                PageSize;
		public bool             IsComplete;
    }
}
