/*
 * FreeBusyEntry2 variant with start and end hours and minutes, none of them range-checked.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class TimeSlotRange : FreeBusyEntry2
    {
		public int StartHour;
		public int StartMinute;
		public int EndHour;
		public int EndMinute;
    }
}
