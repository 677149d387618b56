/*
 * Checks enum arguments by their underlying integer, so values cast from arbitrary integers are
 * rejected before they are used. Each method switches on the value cast to int and throws the
 * out-of-range error that ArgumentErrors builds, naming the caller's parameter. The overwrite
 * check can also refuse one declared value. The date-time check treats its enum as a three-bit
 * flag set.
 */
using System;
using AlsaVia.FileSystem;
using s = System.String;

namespace AlsaVia
{
    internal static class ArgumentValidator
    {
        /// <summary>
        /// Accepts only the underlying values 0, 1, 2 and 5; 3 and 4 are rejected like any
        /// undeclared value.
        /// </summary>
        public static void ValidateTimeComparison(TimeComparisonType timeComparisonGranularity, s paramName)
        {
            switch ((int)timeComparisonGranularity)
            {
                case 0:
                case 1:
                case 2:
                case 5:
                    return;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange(paramName, timeComparisonGranularity, "Invalid enum value.");
            }
        }

        /// <summary>
        /// Accepts the contiguous range 0 through 3 and nothing else.
        /// </summary>
        public static void ValidateSearchMode(SearchMode traversalMode, s paramName)
        {
            switch ((int)traversalMode)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    return;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange(paramName, traversalMode, "Invalid enum value.");
            }
        }

        public static void ValidateFileCopyType(FileCopyType transferMethod, s paramName)
        {
            switch ((int)transferMethod)
            {
                case 0:
                case 1:
                    return;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange(paramName, transferMethod, "Invalid enum value.");
            }
        }

        /// <summary>
        /// Values 0 through 6 always pass. Value 7 passes only when allowSpecialMode is true;
        /// otherwise it raises a plain ArgumentException instead of the out-of-range error, so the
        /// two cases throw different exception types.
        /// </summary>
        public static void ValidateOverwriteMode(OverwriteMode actionOnExistingFiles, s paramName, bool allowSpecialMode)
        {
            switch ((int)actionOnExistingFiles)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    return;
                case 7:
                    if (!allowSpecialMode)
                        throw new ArgumentException(s.Format(LibraryInitializer.Culture, "Enum value '{0}' is not supported.", actionOnExistingFiles), paramName);
                    return;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange(paramName, actionOnExistingFiles, "Invalid enum value.");
            }
        }

        public static void ValidateLinkFollowMode(LinkFollowMode linkProcessingMode, s paramName)
        {
            switch ((int)linkProcessingMode)
            {
                case 0:
                case 1:
                case 2:
                    return;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange(paramName, linkProcessingMode, "Invalid enum value.");
            }
        }

        public static void ValidateFileModeMode(FileModeMode moveMode, s paramName)
        {
            switch ((int)moveMode)
            {
                case 0:
                case 1:
                    return;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange(paramName, moveMode, "Invalid enum value.");
            }
        }

        /// <summary>
        /// This is a flag check, not a list: any bit outside the low three (mask ~7) is an error.
        /// Zero and any mix of 1, 2 and 4 pass, so 5 passes while 8 throws. These are the bits that
        /// FileHelper.ApplyItemDateTimes reads.
        /// </summary>
        public static void ValidateItemDateTimes(FileItemDateTimeType itemDateTimes, s paramName)
        {
            if ((((int)itemDateTimes) & ~7) != 0)
                throw ArgumentErrors.ArgumentOutOfRange(paramName, itemDateTimes, "Invalid enum value.");
        }
    }
}
