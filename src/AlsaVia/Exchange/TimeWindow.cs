/*
 * Start and end times; no code here ensures StartTime precedes EndTime.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class TimeWindow
    {
		public DateTime StartTime;
		public DateTime EndTime;
    }
}
