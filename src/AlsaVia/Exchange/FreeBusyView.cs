/*
 * View with its type, a merged string form, an array of intervals and a TimeZoneDefinition.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class FreeBusyView
    {
        public FreeBusyViewType ViewType;
		public string           MergedFreeBusy;
        public FreeBusyInterval[]   Intervals;
        public TimeZoneDefinition TimeZone;
    }
}
