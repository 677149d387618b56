/*
 * Kinds of problem a batch transfer can report. They range from existing files, links and loops to
 * failures to create, read, find, resolve or delete items.
 */
namespace AlsaVia.Net
{
    public enum FtpBatchTransferProblemType
    {
        FileExists = 1,
        LinkDetected = 2,
        InfiniteLoopDetected = 3,
        CannotCreateDirectory = 4,
        CannotTransferFile = 5,
        CannotReadFromDirectory = 6,
        CannotFindFile = 7,
        FileNameIsInvalidOnTargetFileSystem = 8,
        DirectoryNameIsInvalidOnTargetFileSystem = 9,
        CannotFindDirectory = 10,
        CannotFindLink = 11,
        CannotResolveLink = 12,
        NotFileOrDirectory = 13,
        OperationCanceled = 14,
        /// <summary>
        /// Delete failures take 0x10 and 0x11 (16 and 17), after OperationCanceled at 14.
        /// </summary>
        CannotDeleteFile = 0x10,
        CannotDeleteDirectory = 0x11
    }
}
