/*
 * Transfer-progress event data for SFTP, built from a data object or from a progress state,
 * transfer context, byte count and item count that TransferHelpers packs into a dictionary.
 */
namespace AlsaVia.Net
{
    using AlsaVia;
    using AlsaVia.FileSystem;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class SftpTransferProgressChangedEventArgs : FileTransferProgressEventArgs
    {
        internal SftpTransferProgressChangedEventArgs(object data) : base(data)
        {
        }

        internal SftpTransferProgressChangedEventArgs(FileTransferProgressState state, TransferContext context, long bytes, int count) : base(TransferHelpers.BuildProgressDictionary(state, context, bytes, count))
        {
        }
    }
}
