/*
 * One day with a working-day switch, a quality value and an array of FreeBusyEntry2 slots of any
 * subclass.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class SuggestionDay
	{
		public DateTime        Day;
        public bool                        IsWorkingDay;
        public SuggestionQuality Quality;
        public FreeBusyEntry2[] Slots;
    }
}
