using System;
using System.Diagnostics.CodeAnalysis;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    /// <summary>
    /// Each validator accepts only the listed members; any other value, including an integer cast
    /// to the enum, throws with the argument name.
    /// </summary>
    internal static class EnumValidator
    {
        public static void ValidateTimeComparisonGranularity(TimeComparisonType timeComparisonGranularity, string argument)
        {
            switch (timeComparisonGranularity)
            {
                case TimeComparisonType.None:
                case TimeComparisonType.Minute:
                case TimeComparisonType.Hour:
                case TimeComparisonType.Year:
                    break;
                default:
                    throw ArgumentChecks.InvalidEnumValueArgument(argument, timeComparisonGranularity, "Invalid enum value.");
            }
        }

        public static void ValidateSearchMode(SearchMode traversalMode, string argument)
        {
            switch (traversalMode)
            {
                case SearchMode.Exact:
                case SearchMode.Prefix:
                case SearchMode.Postfix:
                case SearchMode.Contains:
                    break;
                default:
                    throw ArgumentChecks.InvalidEnumValueArgument(argument, traversalMode, "Invalid enum value.");
            }
        }

        public static void ValidateFileCopyType (FileCopyType transferMethod, string argument)
        {
            switch (transferMethod)
            {
                case FileCopyType.FileTransfer:
                case FileCopyType.EmptyStructureTransfer:
                    break;
                default:
                    throw ArgumentChecks.InvalidEnumValueArgument(argument, transferMethod, "Invalid enum value.");
            }
        }

        /// <summary>
        /// IgnoreSubDirectoryConflicts is valid only when the caller passes ignoresublevel as true;
        /// otherwise it is rejected with a plain ArgumentException.
        /// </summary>
        public static void ValidateOverwriteMode (OverwriteMode actionOnExistingFiles, string argument, bool ignoresublevel)
        {
            switch (actionOnExistingFiles)
            {
                case OverwriteMode.Override:
                case OverwriteMode.DeleteAndOverride:
                case OverwriteMode.PreserveExisting:
                case OverwriteMode.Delete:
                case OverwriteMode.PreserveExistingAndDelete:
                case OverwriteMode.Prompt:
                case OverwriteMode.Throw:
                    break;
                case OverwriteMode.IgnoreSubDirectoryConflicts:
                    if (ignoresublevel == false)
                        throw new ArgumentException (string.Format (
                            PathUtilities.InvariantCulture,
                            "Enum value '{0}' is not supported.",
                            actionOnExistingFiles), argument);
                    break;
                default:
                    throw ArgumentChecks.InvalidEnumValueArgument(argument, actionOnExistingFiles, "Invalid enum value.");
            }
        }

        public static void ValidateLinkFollowMode (LinkFollowMode linkProcessingMode, string argument)
        {
            switch (linkProcessingMode)
            {
                case LinkFollowMode.Exception:
                case LinkFollowMode.Replaced:
                case LinkFollowMode.Ignore:
                    break;
                default:
                    throw ArgumentChecks.InvalidEnumValueArgument(argument, linkProcessingMode, "Invalid enum value.");
            }
        }

        public static void ValidateFileModeMode(FileModeMode moveMode, string argument)
        {
            switch (moveMode)
            {
                case FileModeMode.Copy:
                case FileModeMode.Move:
                    break;
                default:
                    throw ArgumentChecks.InvalidEnumValueArgument(argument, moveMode, "Invalid enum value.");
            }
        }

        /// <summary>
        /// This is a flags check: any combination of bits within AssignAll passes, including zero
        /// (None), and any bit outside it throws.
        /// </summary>
        public static void ValidateDateTimeFlags (FileItemDateTimeType itemDateTimes, string argument)
        {
            if (((int)itemDateTimes & ~((int)FileItemDateTimeType.AssignAll)) != 0)
            {
                throw ArgumentChecks.InvalidEnumValueArgument(argument, itemDateTimes, "Invalid enum value.");
            }
        }
    }
}
