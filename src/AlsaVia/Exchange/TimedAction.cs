/*
 * ActionBase variant with a timestamp and scheduled and recurring switches.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class TimedAction : ActionBase
    {
		public DateTime Timestamp;
		public bool     IsScheduled;
		public bool     IsRecurring;
    }
}
