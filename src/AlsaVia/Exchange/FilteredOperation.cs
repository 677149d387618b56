/*
 * Operation with optional date bounds, limit and offset, each beside a Has switch, plus a query
 * string and a filter type.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class FilteredOperation : ExchangeOperation
    {
		public DateTime      StartDate;
		/// <summary>
		/// No code here ties HasStart to StartDate; each Has switch is set separately from its
		/// value.
		/// </summary>
		public bool          HasStart;
		public DateTime      EndDate;
		public bool          HasEnd;
		public int           Limit;
		public bool          HasLimit;
		public int           Offset;
		public bool          HasOffset;
		public string        Query;
        public UMCDRFilterByType Filter;
    }
}
