/*
 * Options for a set of MailboxAddress items with a limit, skip, timeout, retries and several
 * switches; SyncStateResponse holds one.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class SyncOptions
    {
        public MailboxAddress[]   Items;
        /// <summary>
        /// Limit and Skip start at 0 and are not range-checked here.
        /// </summary>
        public int                Limit;
		public bool             Ascending;
		public int                Skip;
		public bool             Distinct;
		public int                Timeout;
		public bool             Verbose;
		public bool             Strict;
		public bool             Cached;
		public int                Retries;
		public bool             Debug;
    }
}
