/*
 * One span with start and end times, a LegacyFreeBusyType status and a detail object that stays
 * null until set; nothing checks that Start precedes End.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class FreeBusyInterval
    {
		public DateTime        Start;
		public DateTime        End;
        public LegacyFreeBusyType Status;
		public FreeBusyDetail Detail;
    }
}
