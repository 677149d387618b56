using System;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    /// <summary>
    /// Argument validation helpers specific for zip archive implementation.
    /// </summary>
    static class EnumValueValidator
    {
        /// <summary>
        /// Validates that <paramref name="timeComparisonGranularity"/> is valid value, and if not, 
        /// throws <see cref="ArgumentOutOfRangeException"/> exception with <paramref name="argumentName"/> 
        /// as a name of argument and appropriate message. 
        /// </summary>
        /// <param name="timeComparisonGranularity">Value to validate.</param>
        /// <param name="argumentName">Name of argument.</param>
        public static void ValidateTimeComparisonGranularity(TimeComparisonType timeComparisonGranularity, string argumentName)
        {
            // Only the listed members pass. Any other integral value cast to the enum reaches the
            // default branch and is reported as out of range.
            switch (timeComparisonGranularity)
            {
                case TimeComparisonType.MillisecondsApproximate:
                case TimeComparisonType.MillisecondsExact:
                case TimeComparisonType.SecondsApproximate:
                case TimeComparisonType.PreciseSecondsApproximate:
                    break;
                default:
                    throw ArgumentErrorFactory.ArgumentOutOfRangeExceptionCreate(argumentName, timeComparisonGranularity, "Invalid enum value.");
            }
        }

        /// <summary>
        /// Validates that <paramref name="traversalMode"/> is valid value, and if not, 
        /// throws <see cref="ArgumentOutOfRangeException"/> exception with <paramref name="argumentName"/> 
        /// as a name of argument and appropriate message. 
        /// </summary>
        /// <param name="traversalMode">Value to validate.</param>
        /// <param name="argumentName">Name of argument.</param>
        public static void ValidateSearchMode(FileSystem.SearchMode traversalMode, string argumentName)
        {
            // None counts as a valid value here, so this check never rejects it.
            switch (traversalMode)
            {
                case FileSystem.SearchMode.None:
                case FileSystem.SearchMode.Recursive:
                case FileSystem.SearchMode.Self:
                case FileSystem.SearchMode.SubDirs:
                    break;
                default:
                    throw ArgumentErrorFactory.ArgumentOutOfRangeExceptionCreate(argumentName, traversalMode, "Invalid enum value.");
            }
        }

        /// <summary>
        /// Validates that <paramref name="transferMethod"/> is valid value, and if not, 
        /// throws <see cref="ArgumentOutOfRangeException"/> exception with <paramref name="argumentName"/> 
        /// as a name of argument and appropriate message. 
        /// </summary>
        /// <param name="transferMethod">Value to validate.</param>
        /// <param name="argumentName">Name of argument.</param>
        public static void ValidateFileCopyType(FileCopyType transferMethod, string argumentName)
        {
            // Copy and Move are the only accepted values. Anything else, including an undefined
            // numeric value, throws.
            switch (transferMethod)
            {
                case FileCopyType.Copy:
                case FileCopyType.Move:
                    break;
                default:
                    throw ArgumentErrorFactory.ArgumentOutOfRangeExceptionCreate(argumentName, transferMethod, "Invalid enum value.");
            }
        }

        /// <summary>
        /// Validates that <paramref name="actionOnExistingFiles"/> is valid value, and if not, 
        /// throws <see cref="ArgumentOutOfRangeException"/> exception with <paramref name="argumentName"/> 
        /// as a name of argument and appropriate message. 
        /// </summary>
        /// <param name="actionOnExistingFiles">Value to validate.</param>
        /// <param name="argumentName">Name of argument.</param>
        /// <param name="allowRenameMode">Include <c>'Rename'</c> as a valid option.</param>
        public static void ValidateOverwriteMode(OverwriteMode actionOnExistingFiles, string argumentName, bool allowRenameMode)
        {
            // Rename is handled apart from the other members because whether it is valid depends
            // on allowRenameMode.
            switch (actionOnExistingFiles)
            {
                case OverwriteMode.LeaveExisting:
                case OverwriteMode.ThrowException:
                case OverwriteMode.OverwriteExistingArchive:
                case OverwriteMode.OverwriteExistingDestination:
                case OverwriteMode.SkipFile:
                case OverwriteMode.SkipFileIfDestinationIsNewer:
                case OverwriteMode.SkipFileIfSourceIsNewer:
                    break;
                case OverwriteMode.Rename:
                    // A defined but disallowed Rename throws ArgumentException, not
                    // ArgumentOutOfRangeException. An unsupported choice and an undefined value
                    // therefore raise different exception types.
                    if (!allowRenameMode)
                    {
                        throw new ArgumentException(string.Format(PathChars.Culture, "Enum value '{0}' is not supported.", actionOnExistingFiles), argumentName);
                    }
                    break;
                default:
                    throw ArgumentErrorFactory.ArgumentOutOfRangeExceptionCreate(argumentName, actionOnExistingFiles, "Invalid enum value.");
            }
        }

        /// <summary>
        /// Validates that <paramref name="linkProcessingMode"/> is valid value, and if not, 
        /// throws <see cref="ArgumentOutOfRangeException"/> exception with <paramref name="argumentName"/> 
        /// as a name of argument and appropriate message. 
        /// </summary>
        /// <param name="linkProcessingMode">Value to validate.</param>
        /// <param name="argumentName">Name of argument.</param>
        public static void ValidateLinkFollowMode(LinkFollowMode linkProcessingMode, string argumentName)
        {
            switch (linkProcessingMode)
            {
                case LinkFollowMode.BreakLinks:
                case LinkFollowMode.DontFollowLinks:
                case LinkFollowMode.FollowLinks:
                    break;
                default:
                    throw ArgumentErrorFactory.ArgumentOutOfRangeExceptionCreate(argumentName, linkProcessingMode, "Invalid enum value.");
            }
        }

        /// <summary>
        /// Validates that <paramref name="moveMode"/> is valid value, and if not, 
        /// throws <see cref="ArgumentOutOfRangeException"/> exception with <paramref name="argumentName"/> 
        /// as a name of argument and appropriate message. 
        /// </summary>
        /// <param name="moveMode">Value to validate.</param>
        /// <param name="argumentName">Name of argument.</param>
        public static void ValidateFileModeMode(FileModeMode moveMode, string argumentName)
        {
            // Only Append and Truncate pass. Every other value goes to the out-of-range branch.
            switch (moveMode)
            {
                case FileModeMode.Append:
                case FileModeMode.Truncate:
                    break;
                default:
                    throw ArgumentErrorFactory.ArgumentOutOfRangeExceptionCreate(argumentName, moveMode, "Invalid enum value.");
            }
        }

        /// <summary>
        /// Validates that <paramref name="itemDateTimes"/> is valid value, and if not, 
        /// throws <see cref="ArgumentOutOfRangeException"/> exception with <paramref name="argumentName"/> 
        /// as a name of argument and appropriate message. 
        /// </summary>
        /// <param name="itemDateTimes">Value to validate.</param>
        /// <param name="argumentName">Name of argument.</param>
        public static void ValidateFileItemDateTimes(FileItemDateTimeType itemDateTimes, string argumentName)
        {
            // This is a flags check, not a switch. Any combination of the three time flags passes,
            // including None, and any other bit set fails. For example, CreationTime | AccessTime
            // is valid, but the same value with one extra undefined bit throws.
            if ((itemDateTimes & ~(FileItemDateTimeType.CreationTime | FileItemDateTimeType.WriteTime | FileItemDateTimeType.AccessTime)) != FileItemDateTimeType.None)
            {
                throw ArgumentErrorFactory.ArgumentOutOfRangeExceptionCreate(argumentName, itemDateTimes, "Invalid enum value.");
            }
        }
    }
}
