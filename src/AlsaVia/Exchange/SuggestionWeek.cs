/*
 * One week's start time, quality and an array of SuggestionDay entries.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class SuggestionWeek
	{
		public DateTime        WeekStart;
        public SuggestionQuality Quality;
        public SuggestionDay[] Days;
    }
}
