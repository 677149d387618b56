/*
 * Extends ResponseBase with a SyncOptions plus its own paging and depth figures and switches.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class SyncStateResponse : ResponseBase
    {
        public SyncOptions Options;
		public int        PageSize;
		public bool    IncludeDeleted;
		/// <summary>
		/// Sits beside Options.Skip; nothing here links the two values.
		/// </summary>
		public int        Offset;
		public bool    IncludeHidden;
		public int        Depth;
		public bool    Recursive;
		public bool    Flat;
		public bool    Compact;
		public int        Version;
		public bool    Enabled;
    }
}
