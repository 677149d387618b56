/*
 * Delete-progress event data for SFTP operations, built either from a ready data object or from a
 * delete state and transfer context that TransferHelpers turns into a dictionary.
 */
namespace AlsaVia.Net
{
    using AlsaVia;
    using AlsaVia.FileSystem;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class SftpDeleteProgressChangedEventArgs : DeleteProgressChangedEventArgs
    {
        internal SftpDeleteProgressChangedEventArgs(object data) : base(data)
        {
        }

        internal SftpDeleteProgressChangedEventArgs(DeleteProgressState state, TransferContext context) : base(TransferHelpers.BuildDeleteProgressDictionary(state, context))
        {
        }
    }
}
