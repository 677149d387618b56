/*
 * Choices for what to do when a transfer target file already exists.
 */
namespace AlsaVia.Net
{
    public enum FtpActionOnExistingFiles
    {
        ThrowException,
        SkipAll,
        OverwriteAll,
        OverwriteOlder,
        OverwriteDifferentSize,
        ResumeIfPossible
    }
}
