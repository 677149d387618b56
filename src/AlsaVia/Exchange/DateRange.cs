/*
 * RangeBase variant bounded by two DateTime values; nothing here checks that Start precedes End.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class DateRange : RangeBase
    {
		public DateTime Start;
		public DateTime End;
    }
}
