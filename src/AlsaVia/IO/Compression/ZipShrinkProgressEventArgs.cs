namespace AlsaVia.IO.Compression
{
    using System.ComponentModel;
    using System.Security.Permissions;
    using System;

    /// <summary>
    /// Provides information regarding the progress of a <see cref="AlsaVia.IO.Compression.ArchiveOperation.Shrink"/> operation.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipShrinkProgressEventArgs : ProgressChangedEventArgs
    {
        private ArchiveOperation _operation;
        /// <summary>
        /// The item counters track the current item only. _compressedBytesProcessed runs across the
        /// whole operation.
        /// </summary>
        private long _itemCompressedBytesTotal, _itemCompressedBytesProcessed;
        private int _itemsTotal, _itemsProcessed;
        private long _compressedBytesTotal, _compressedBytesProcessed;




        /// <summary>
        /// Gets a value that indicates the operation related to the event.
        /// </summary>
        public ArchiveOperation Operation
        {
            get { return _operation; }
        }


        /// <summary>
        /// The total number of archive items involved in the operation.
        /// </summary>
        public int ItemsTotal
        {
            get { return _itemsTotal; }
        }


        /// <summary>
        /// Gets the total number of archive items processed so far.
        /// </summary>
        public int ItemsProcessed
        {
            get { return _itemsProcessed; }
        }


        /// <summary>
        /// Gets the percentage indicating the progress of the shrinking process.
        /// </summary>
        public new int ProgressPercentage
        {
            // Computed from the overall counters, so coalescing updates this value.
            get { return GetProgressPercentage(_compressedBytesProcessed, _compressedBytesTotal); }
        }


        /// <summary>
        /// Gets the percentage indicating the progress of the current item being shrunk.
        /// </summary>
        public int CurrentItemProgressPercentage
        {
            get { return GetProgressPercentage(_itemCompressedBytesProcessed, _itemCompressedBytesTotal); }
        }


        private static int GetProgressPercentage(long itemsProcessed, long itemsTotal)
        {
            // An item with no compressed data counts as finished (100), so empty entries never
            // show as stalled at 0.
            if (itemsTotal <= 0)
                return 100;

            // This value is not clamped. If processed exceeds total, it can go above 100.
            return (int)(100 * itemsProcessed / itemsTotal);
        }


        internal void StartCurrentItem(long compressedSize)
        {
            // Must be called before the bytes of each item are coalesced. Otherwise the item
            // percentage is measured against the previous item's size.
            _itemCompressedBytesTotal   = compressedSize;
            _itemCompressedBytesProcessed = 0;
        }



        internal bool CoalesceCurrentItemBytesProcessed(long bytesProcessed, bool retrieveProgressPercentages)
        {
            int prevCurrentItemPercent = retrieveProgressPercentages ? this.CurrentItemProgressPercentage : 0;
            int prevAllItemsPercent    = retrieveProgressPercentages ? this.ProgressPercentage : 0;

            _itemCompressedBytesProcessed += bytesProcessed;
            _compressedBytesProcessed += bytesProcessed;

            // This returns true only when a rounded percentage changed. That lets the caller raise
            // far fewer events than data blocks.
            return retrieveProgressPercentages && (prevCurrentItemPercent != this.CurrentItemProgressPercentage || prevAllItemsPercent != this.ProgressPercentage);
        }


        /// <summary>
        /// The item's full compressed size is added at completion. This is for items that were not
        /// coalesced block by block; calling both would count the bytes twice.
        /// </summary>
        internal void MarkCurrentItemComplete(long itemCompressedSize)
        {
            _itemsProcessed++;
            _itemCompressedBytesProcessed += itemCompressedSize;
            _compressedBytesProcessed += itemCompressedSize;
        }


        internal ZipShrinkProgressEventArgs(ArchiveOperation operation, int itemsTotal, long compressedBytesTotal)
            : base(0, null)
        {
            _operation = operation;
            _itemsTotal = itemsTotal;
            _compressedBytesTotal = compressedBytesTotal;
        }


        private ZipShrinkProgressEventArgs(ArchiveOperation operation, long itemCompressedBytesTotal, long itemCompressedBytesProcessed, int itemsTotal, int itemsProcessed, long compressedBytesTotal, long compressedBytesProcessed)
            : base(GetProgressPercentage(compressedBytesProcessed, compressedBytesTotal), null)
        {
            _operation = operation;
            _itemCompressedBytesTotal = itemCompressedBytesTotal;
            _itemCompressedBytesProcessed = itemCompressedBytesProcessed;
            _itemsTotal = itemsTotal;
            _itemsProcessed = itemsProcessed;
            _compressedBytesTotal = compressedBytesTotal;
            _compressedBytesProcessed = compressedBytesProcessed;
        }


        internal ZipShrinkProgressEventArgs Clone()
        {
            // A shallow copy, so a listener gets a snapshot that later coalescing on the original
            // does not change.
            return (ZipShrinkProgressEventArgs)this.MemberwiseClone();
        }
    }
}
