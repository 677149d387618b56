using System;
using AlsaVia;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    internal partial class SftpTransferAdapter : BaseFileTransferAdapter
    {
        /// <summary>
        /// Adapter over a single Sftp session; every engine callback is routed to that session
        /// together with batchState.
        /// </summary>
        private Sftp sftp;
        private ChannelContext batchState;
        private char[] invalidItemNameChars;

        public SftpTransferAdapter(Sftp sftp, ChannelContext batchState)
        {
            this.sftp = sftp;
            this.batchState = batchState;
        }

        public void TransferFiles(FileTransferType transferAction, FileTransferSpecification transferDetails,
            string destinationDirectory, FileCopyType transferMethod, FileModeMode moveMode,
            LinkFollowMode linkProcessingMode, OverwriteMode actionOnExistingFiles)
        {
            TransferItems(transferAction, new FileTransferSpecificationList(transferDetails), destinationDirectory,
                transferMethod, moveMode, linkProcessingMode,
                actionOnExistingFiles, null);
        }

        /// <summary>
        /// Runs the engine in DirectoryTree mode with no destination only to fill transferList,
        /// then returns the collected items instead of transferring anything.
        /// </summary>
        public SftpItemCollection CollectItems(FileTransferSpecification transferDetails,
            LinkFollowMode linkProcessingMode)
        {
            TransferItems(FileTransferType.List, new FileTransferSpecificationList(transferDetails), null,
                FileCopyType.Overwrite, FileModeMode.Ignore, linkProcessingMode,
                OverwriteMode.Overwrite, null);

            SftpItemCollection collection = new SftpItemCollection();
            collection.UsePath = true;
            // Walks transferList from the last entry to the first, so the collection holds the
            // items in reverse of the order the engine gathered them.
            for (int i = transferList.Count - 1; i >= 0; i--)
            {
                TransferItem item = transferList[i].Item;

                // For a link the original link item is returned rather than the item it points to.
                SftpItem fsItem = (item.IsLink ?
                    item.OriginalLink : item.FileSystemItem) as SftpItem;
                collection.Add(fsItem);
            }

            return collection;
        }

        protected override char ForwardSlashChar
        {
            get { return '/'; }
        }

        /// <summary>
        /// Reported as a backslash only for servers typed as Windows; every other server type uses
        /// a forward slash.
        /// </summary>
        protected override char PathSeparator
        {
            get
            {
                if (sftp.ServerType == SftpServerType.Windows)
                    return '\\';

                return '/';
            }
        }

        protected override char[] InvalidPathChars
        {
            get
            {
                // Built once on first use and cached; the separator depends on ServerType, so the
                // cache reflects the server type at the first call.
                if (invalidItemNameChars == null)
                {
                    int index = Sftp.invalidPathChars.Length;
                    // Four extra slots when both separators are '/', five when the backslash must
                    // also be rejected.
                    invalidItemNameChars = new char[index +
                        (ForwardSlashChar == PathSeparator ? 4 : 5)];
                    Array.Copy(Sftp.invalidPathChars, 0, invalidItemNameChars, 0, index);
                    invalidItemNameChars[index] = '*';
                    invalidItemNameChars[index + 1] = '?';
                    invalidItemNameChars[index + 2] = ':';
                    invalidItemNameChars[index + 3] = ForwardSlashChar;
                    if (ForwardSlashChar != PathSeparator)
                        invalidItemNameChars[index + 4] = PathSeparator;
                }

                return invalidItemNameChars;
            }
        }

        protected override bool UseServerTime
        {
            get { return true; }
        }

        protected override TimeComparisonType TimeGranularity
        {
            get { return sftp.Settings.TimeComparisonGranularity; }
        }

        protected override bool RecheckExistence
        {
            get { return sftp.Settings.RecheckItemExistence; }
        }

        protected override bool IsSessionReady()
        {
            return sftp.State == SftpState.Ready;
        }

        protected override string ResolvePath(string path)
        {
            return sftp.CreatePathString(path, true);
        }
    }
}
