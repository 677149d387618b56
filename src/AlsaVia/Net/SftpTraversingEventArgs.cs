/*
 * Directory-scanning event data for SFTP, built from a data object or from a scanning state and
 * transfer context that TransferHelpers packs into a dictionary.
 */
namespace AlsaVia.Net
{
    using AlsaVia;
    using AlsaVia.FileSystem;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class SftpTraversingEventArgs : DirectoryTraversingEventArgs
    {
        internal SftpTraversingEventArgs(object data) : base(data)
        {
        }

        internal SftpTraversingEventArgs(DirectoryScanningState state, TransferContext context) : base(TransferHelpers.BuildScanningDictionary(state, context))
        {
        }
    }
}
