/*
 * Query settings: a TimeWindow, an interval, a merge switch, a view type and a details switch.
 */
namespace AlsaVia.Exchange
{
    internal class FreeBusyQuery
    {
        public TimeWindow     Window;
		public int             Interval;
		public bool          MergeSlots;
        public FreeBusyViewType ViewType;
		public bool          IncludeDetails;
    }
}
