/*
 * Query settings pairing an array of CalendarSlot entries with hour bounds, an interval, a
 * duration and several switches.
 */
namespace AlsaVia.Exchange
{
	internal class CalendarQuery
    {
        public CalendarSlot[] Slots;
        /// <summary>
        /// StartHour and EndHour are separate ints; nothing here ensures StartHour comes before
        /// EndHour.
        /// </summary>
        public int              StartHour;
		public bool           IncludeWeekends;
		public int              EndHour;
		public bool           AllDay;
		public int              Interval;
		public bool           Tentative;
		public bool           Private;
		public bool           Recurring;
		public int              Duration;
		public bool           Cancelled;
    }
}
