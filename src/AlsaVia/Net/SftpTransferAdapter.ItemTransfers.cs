using System;
using AlsaVia;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    /// <summary>
    /// Sftp's side of the multi-file engine (AlsaVia.FileSystem.BaseFileTransferAdapter): remote
    /// items, listing, directory creation, transfers and deletes go through the Sftp session.
    /// </summary>
    internal partial class SftpTransferAdapter : BaseFileTransferAdapter
    {
        /// <summary>
        /// Adapter over a single Sftp session; every engine callback is routed to that session
        /// together with batchState.
        /// </summary>
        private Sftp sftp;
        private ChannelContext batchState;
        private TransferContext retryState;

        public SftpTransferAdapter(Sftp sftp, ChannelContext batchState)
        {
            this.sftp = sftp;
            this.batchState = batchState;
        }

        public void TransferFiles(FileTransferType transferAction, FileTransferSpecification transferDetails,
            string destinationDirectory, FileCopyType transferMethod, FileModeMode moveMode,
            LinkFollowMode linkProcessingMode, OverwriteMode actionOnExistingFiles)
        {
            retryState = new TransferContext(transferAction, false, false);
            retryState.UserState = batchState.Context;
            RunTransfer(transferAction, transferDetails.FileSet, destinationDirectory, transferMethod, moveMode,
                linkProcessingMode, actionOnExistingFiles);
        }

        /// <summary>
        /// Runs the engine in List mode only to select the items, then returns them instead of
        /// transferring anything.
        /// </summary>
        public SftpItemCollection CollectItems(FileTransferSpecification transferDetails,
            LinkFollowMode linkProcessingMode)
        {
            retryState = new TransferContext(FileTransferType.List, false, false);
            RunTransfer(FileTransferType.List, transferDetails.FileSet, null,
                FileCopyType.Copy, FileModeMode.None, linkProcessingMode, OverwriteMode.Overwrite);

            SftpItemCollection collection = new SftpItemCollection();
            collection.UsePath = true;
            // Walks the selected items from the last entry to the first, so the collection holds
            // the items in reverse of the order the engine gathered them.
            for (int i = processedItems.Count - 1; i >= 0; i--)
            {
                SftpItem item = processedItems[i].Item as SftpItem;
                if (item != null)
                    collection.Add(item);
            }

            return collection;
        }

        protected override char RemoteSeparator
        {
            get { return '/'; }
        }

        protected override TimeComparisonType TimeComparisonGranularity
        {
            get { return sftp.Settings.TimeComparisonGranularity; }
        }

        protected override FileItemDateTimeType RestoreDateTime
        {
            get { return sftp.Settings.RestoreDateTime; }
        }

        protected override object UserState
        {
            get { return batchState.Context; }
        }

        protected override bool TraversalEventsEnabled
        {
            get { return sftp.HasTraversingHandlers; }
        }

        protected override bool TransferEventsEnabled
        {
            get { return sftp.HasTransferProgressChangedHandlers; }
        }

        protected override bool DeleteEventsEnabled
        {
            get { return sftp.HasDeleteProgressChangedHandlers; }
        }
    }
}
