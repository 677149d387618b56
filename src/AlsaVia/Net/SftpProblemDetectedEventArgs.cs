/*
 * SFTP-named event data for a detected transfer problem, built from an opaque data object.
 */
namespace AlsaVia.Net
{
    using AlsaVia.FileSystem;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class SftpProblemDetectedEventArgs : FileTransferIssueEventArgs
    {
        internal SftpProblemDetectedEventArgs(object data) : base(data)
        {
        }
    }
}
