/*
 * A version number with standard and daylight TransitionRule entries.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class TimeZoneRules
    {
		public int                                   Version;
        public TransitionRule StandardTime;
        public TransitionRule DaylightTime;
    }
}
