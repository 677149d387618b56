/*
 * Settings for suggestions: count bounds, duration and buffer, several include switches, a
 * quality, a window, a start time and a location.
 */
using System;
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class SuggestionOptions
    {
		/// <summary>
		/// MinCount and MaxCount are independent; nothing here keeps MinCount at or below MaxCount.
		/// </summary>
		public int                               MinCount;
		public bool                            IncludeWeekends;
		public int                               MaxCount;
		public bool                            AllowOverlap;
		public int                               Duration;
		public bool                            IncludeTentative;
		public int                               Buffer;
		public bool                            IncludeOutOfOffice;
        public SuggestionQuality  Quality;
		/// <summary>
		/// UseRange and Window are separate fields; no code here reads the switch.
		/// </summary>
		public bool                            UseRange;
		public TimeWindow          Window;
		public DateTime           Start;
		public bool                             Refresh;
		public string              Location;
	}
}
