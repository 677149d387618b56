/*
 * Guards entry points against enum arguments that hold no defined member. Each method takes the
 * value and the caller's parameter name, returns normally for an accepted value, and otherwise
 * throws the out-of-range exception built by ArgumentChecks.CreateArgumentOutOfRange from that
 * name and value. Most methods accept exactly the listed members through a switch, so an integer
 * cast to the enum type that matches no case is rejected. The date-time flags check works on bits
 * instead, so combinations of flags pass.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    internal static class EnumValidator
    {
        public static void ValidateTimeComparisonGranularity(TimeComparisonType timeComparisonGranularity, string argument)
        {
            switch (timeComparisonGranularity)
            {
                // The cases fall through to one shared break, so a member added to the enum is
                // rejected until a case for it is added here.
                case TimeComparisonType.Exact:
                case TimeComparisonType.Second:
                case TimeComparisonType.TwoSeconds:
                case TimeComparisonType.Date:
                    break;
                default:
                    // The caller's argument name is passed through, so the exception names the
                    // caller's parameter rather than this method's.
                    throw ArgumentChecks.CreateArgumentOutOfRange(argument, timeComparisonGranularity, "Invalid enum value.");
            }
        }

        public static void ValidateSearchMode(SearchMode traversalMode, string argument)
        {
            switch (traversalMode)
            {
                case SearchMode.Single:
                case SearchMode.Recurse:
                case SearchMode.Backward:
                case SearchMode.RecurseBackward:
                    break;
                default:
                    throw ArgumentChecks.CreateArgumentOutOfRange(argument, traversalMode, "Invalid enum value.");
            }
        }

        public static void ValidateFileCopyType (FileCopyType transferMethod, string argument)
        {
            switch (transferMethod)
            {
                case FileCopyType.Copy:
                case FileCopyType.Move:
                    break;
                default:
                    throw ArgumentChecks.CreateArgumentOutOfRange(argument, transferMethod, "Invalid enum value.");
            }
        }

        /// <summary>
        /// Every OverwriteMode value is valid; ignoresublevel has no value left to allow.
        /// </summary>
        public static void ValidateOverwriteMode (OverwriteMode actionOnExistingFiles, string argument, bool ignoresublevel)
        {
            switch (actionOnExistingFiles)
            {
                case OverwriteMode.ThrowException:
                case OverwriteMode.Overwrite:
                case OverwriteMode.Skip:
                case OverwriteMode.OverwriteIfOlder:
                case OverwriteMode.OverwriteIfDifferentSize:
                case OverwriteMode.Rename:
                case OverwriteMode.OverwriteIfDifferentChecksum:
                    break;
                default:
                    throw ArgumentChecks.CreateArgumentOutOfRange(argument, actionOnExistingFiles, "Invalid enum value.");
            }
        }

        public static void ValidateLinkFollowMode (LinkFollowMode linkProcessingMode, string argument)
        {
            switch (linkProcessingMode)
            {
                case LinkFollowMode.FollowLinks:
                case LinkFollowMode.SkipLinks:
                case LinkFollowMode.ThrowException:
                    break;
                default:
                    throw ArgumentChecks.CreateArgumentOutOfRange(argument, linkProcessingMode, "Invalid enum value.");
            }
        }

        /// <summary>
        /// The switch matches whole values, so a bitwise combination passes only if it equals one
        /// of the listed members.
        /// </summary>
        public static void ValidateFileModeMode(FileModeMode moveMode, string argument)
        {
            switch (moveMode)
            {
                case FileModeMode.None:
                case FileModeMode.DeleteDirectories:
                    break;
                default:
                    throw ArgumentChecks.CreateArgumentOutOfRange(argument, moveMode, "Invalid enum value.");
            }
        }

        public static void ValidateDateTimeFlags (FileItemDateTimeType itemDateTimes, string argument)
        {
            // Masks off every bit that belongs to All, and anything left over is an undefined
            // flag. Zero and any mix of All's bits pass, so several times may be requested at
            // once, while a value with even one bit outside All throws.
            if (((int)itemDateTimes & ~((int)FileItemDateTimeType.All)) != 0)
            {
                throw ArgumentChecks.CreateArgumentOutOfRange(argument, itemDateTimes, "Invalid enum value.");
            }
        }
    }
}
