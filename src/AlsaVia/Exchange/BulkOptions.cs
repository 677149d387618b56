/*
 * Settings for a batch of FolderPermissionBase targets, mixing counts, switches and a timeout;
 * BulkRequest.Options holds one.
 */
namespace AlsaVia.Exchange
{
	internal class BulkOptions
    {
        public FolderPermissionBase[] Targets;
        /// <summary>
        /// Starts at 0 like every int here; nothing in this class checks the range of any of them.
        /// </summary>
        public int                 BatchSize;
		public bool              Continue;
		public int                 Retries;
		public bool              Notify;
		public int                 Timeout;
		public bool              Overwrite;
		public bool              Validate;
		public bool              DryRun;
		public int                 Parallelism;
		public bool              Log;
    }
}
