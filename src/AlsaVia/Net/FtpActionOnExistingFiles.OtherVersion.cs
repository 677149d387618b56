/*
 * Choices for handling a target file that already exists.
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
