/*
 * Converts between the FileSystem reaction types and the combined BatchProblemReactions value,
 * computes clamped percentages, and packs problem, scanning, transfer-progress and delete-progress
 * data into Dictionary<int, object> keyed by ProgressKey integers. GetProgressValue reads those
 * dictionaries back, so the key and exact value type a Build method stores must match what a
 * reader requests. BuildProblemDictionary splits one BatchProblemReactions value into a reaction
 * plus an overwrite condition, which ToBatchProblemReaction can recombine. BuildProgressDictionary
 * derives its TotalPercent through CalculatePercent.
 */
using AlsaVia.FileSystem;
using System;
using System.Collections.Generic;
using FileTransferType = AlsaVia.FileSystem.FileTransferType;
using FileTransferIssueReaction = AlsaVia.FileSystem.FileTransferIssueReaction;
using FileOverwriteCondition = AlsaVia.FileSystem.FileOverwriteCondition;
using FileTransferProgressState = AlsaVia.FileSystem.FileTransferProgressState;
using DeleteProgressState = AlsaVia.FileSystem.DeleteProgressState;
using DirectoryScanningState = AlsaVia.FileSystem.DirectoryScanningState;

namespace AlsaVia
{
    internal class TransferHelpers
    {
        #region Members & progress

        /// <summary>
        /// Returns processed as a percentage of total, always within 0 to 100; for example 250 of
        /// 1000 gives 25.0.
        /// </summary>
        public static double CalculatePercent(long processed, long total)
        {
            // A negative total yields 0 before any division.
            if (total < 0)
            {
                return 0.0;
            }
            // Checked before dividing, so a zero total with non-negative processed returns 100
            // rather than dividing by zero.
            if (processed >= total)
            {
                return 100.0;
            }

            // Doubles keep the fraction and avoid the long overflow that 100 * processed could
            // cause for very large counts.
            double num = 100.0 * (double)processed / (double)total;

            // For counts beyond double precision, processed just below total can round to exactly
            // 100, so the result is clamped.
            if (num >= 100.0)
            {
                return 100.0;
            }
            // A negative processed count, or a zero total with negative processed (giving negative
            // infinity), is clamped to 0.
            if (num <= 0.0)
            {
                return 0.0;
            }

            return num;
        }
        /// <summary>
        /// Chooses the per-item percentage reported for a status. Deletes are all-or-nothing: 100
        /// when the file is deleted or processed, 0 otherwise, ignoring percent. Other transfers
        /// report 0 for checking, directory retrieval, skipped and failed states, and otherwise
        /// truncate percent, so 99.9 becomes 99.
        /// </summary>
        public static int GetItemPercent(FileTransferType transferType, TransferOperation statusType, double percent)
        {
            if (transferType == FileTransferType.Delete)
            {
                switch (statusType)
                {
                    default:
                        return 0;

                    case TransferOperation.FileDeleted:
                    case TransferOperation.FileProcessed:
                        return 100;
                }
            }

            switch (statusType)
            {
                case TransferOperation.FileChecking:
                case TransferOperation.DirectoryRetrievalStarted:
                case TransferOperation.DirectoryRetrieved:
                case TransferOperation.FileSkipped:
                case TransferOperation.FileProcessingFailed:
                    return 0;
            }

            return (int)percent;
        }

        #endregion

        #region Process progressArgsUD

        /// <summary>
        /// Reads one entry from a dictionary built by the Build methods. If userData is null or not
        /// a Dictionary&lt;int, object&gt;, it returns default(T). A missing key throws
        /// KeyNotFoundException, and unboxing needs the exact stored type, so ItemPercent (stored
        /// as int) read as long throws InvalidCastException.
        /// </summary>
        public static T GetProgressValue<T>(object userData, ProgressKey propertyKey)
        {
            var dictionary = userData as Dictionary<int, object>;
            if (dictionary == null)
            {
                return default(T);
            }
            return (T)dictionary[(int)propertyKey];
        }

        #endregion

        #region Convert File problem reactions

        /// <summary>
        /// Merges a reaction and an overwrite condition into one BatchProblemReactions value; the
        /// condition only matters for Overwrite, so Overwrite with Older gives OverwriteIfOlder. An
        /// unlisted condition under Overwrite, or an unlisted reaction such as Append or a
        /// combination of flags, throws InvalidOperationException.
        /// </summary>
        public static BatchProblemReactions ToBatchProblemReaction(FileTransferIssueReaction reaction, FileOverwriteCondition overwriteCondition)
        {
            switch (reaction)
            {
                case FileTransferIssueReaction.Fail:
                    return BatchProblemReactions.Fail;

                case FileTransferIssueReaction.Cancel:
                    return BatchProblemReactions.Cancel;

                case FileTransferIssueReaction.Skip:
                    return BatchProblemReactions.Skip;

                case FileTransferIssueReaction.Resume:
                    return BatchProblemReactions.Resume;

                case FileTransferIssueReaction.Overwrite:
                    switch (overwriteCondition)
                    {
                        case FileOverwriteCondition.All:
                            return BatchProblemReactions.Overwrite;

                        case FileOverwriteCondition.DifferentSize:
                            return BatchProblemReactions.OverwriteIfDifferentSize;

                        case FileOverwriteCondition.DifferentChecksum:
                            return BatchProblemReactions.OverwriteIfDifferentChecksum;

                        case FileOverwriteCondition.Older:
                            return BatchProblemReactions.OverwriteIfOlder;

                        default:
                            throw new InvalidOperationException("Invalid OverwriteCondition.");
                    }

                case FileTransferIssueReaction.Rename:
                    return BatchProblemReactions.Rename;

                case FileTransferIssueReaction.Retry:
                    return BatchProblemReactions.Retry;

                case FileTransferIssueReaction.FollowLink:
                    return BatchProblemReactions.FollowLink;
            }

            // Reached when the reaction matched no case exactly.
            throw new InvalidOperationException("Invalid reaction.");
        }
        /// <summary>
        /// Maps one BatchProblemReactions value to a single reaction. All four overwrite variants
        /// collapse to Overwrite; ToOverwriteCondition recovers the lost condition separately.
        /// Values not listed, including combined flags, throw NotImplementedException.
        /// </summary>
        private static FileTransferIssueReaction ToIssueReaction(BatchProblemReactions reaction)
        {
            switch (reaction)
            {
                case BatchProblemReactions.Overwrite:
                case BatchProblemReactions.OverwriteIfDifferentSize:
                case BatchProblemReactions.OverwriteIfOlder:
                case BatchProblemReactions.OverwriteIfDifferentChecksum:
                    return FileTransferIssueReaction.Overwrite;

                case BatchProblemReactions.Skip:
                    return FileTransferIssueReaction.Skip;

                case BatchProblemReactions.Rename:
                    return FileTransferIssueReaction.Rename;

                case BatchProblemReactions.Cancel:
                    return FileTransferIssueReaction.Cancel;

                case BatchProblemReactions.FollowLink:
                    return FileTransferIssueReaction.FollowLink;

                case BatchProblemReactions.Retry:
                    return FileTransferIssueReaction.Retry;

                case BatchProblemReactions.Fail:
                    return FileTransferIssueReaction.Fail;

                case BatchProblemReactions.Resume:
                    return FileTransferIssueReaction.Resume;
            }

            throw new NotImplementedException("Reaction is not implemented.");
        }
        /// <summary>
        /// Converts a set of possible reactions flag by flag. Each recognised bit is added to
        /// result and cleared from reactions, so any bit left at the end is unmapped and throws.
        /// For example, Skip | OverwriteIfOlder | Retry becomes Skip | Overwrite | Retry, and an
        /// empty set gives an empty result.
        /// </summary>
        private static FileTransferIssueReaction ToIssueReactionFlags(BatchProblemReactions reactions)
        {
            var result = default(FileTransferIssueReaction);
            // Any overwrite variant in the set becomes the single Overwrite flag.
            if ((reactions & BatchProblemReactions.AllOverwrites) != 0)
            {
                result |= FileTransferIssueReaction.Overwrite;
                // Clears the four overwrite variants so they don't trip the leftover check below.
                reactions &= ~(BatchProblemReactions.Overwrite | BatchProblemReactions.OverwriteIfDifferentSize | BatchProblemReactions.OverwriteIfOlder | BatchProblemReactions.OverwriteIfDifferentChecksum);
            }
            if ((reactions & BatchProblemReactions.Cancel) != 0)
            {
                result |= FileTransferIssueReaction.Cancel;
                reactions &= ~BatchProblemReactions.Cancel;
            }
            if ((reactions & BatchProblemReactions.Fail) != 0)
            {
                result |= FileTransferIssueReaction.Fail;
                reactions &= ~BatchProblemReactions.Fail;
            }
            if ((reactions & BatchProblemReactions.Skip) != 0)
            {
                result |= FileTransferIssueReaction.Skip;
                reactions &= ~BatchProblemReactions.Skip;
            }
            if ((reactions & BatchProblemReactions.Retry) != 0)
            {
                result |= FileTransferIssueReaction.Retry;
                reactions &= ~BatchProblemReactions.Retry;
            }
            if ((reactions & BatchProblemReactions.Rename) != 0)
            {
                result |= FileTransferIssueReaction.Rename;
                reactions &= ~BatchProblemReactions.Rename;
            }
            if ((reactions & BatchProblemReactions.Resume) != 0)
            {
                result |= FileTransferIssueReaction.Resume;
                reactions &= ~BatchProblemReactions.Resume;
            }
            if ((reactions & BatchProblemReactions.FollowLink) != 0)
            {
                result |= FileTransferIssueReaction.FollowLink;
                reactions &= ~BatchProblemReactions.FollowLink;
            }
            if ((reactions & BatchProblemReactions.Append) != 0)
            {
                result |= FileTransferIssueReaction.Append;
                reactions &= ~BatchProblemReactions.Append;
            }
            // Bits still set here had no matching case above.
            if (reactions != 0)
            {
                throw new NotImplementedException("A reaction is not implemented.");
            }

            return result;
        }
        /// <summary>
        /// Extracts the condition implied by an overwrite variant. Plain Overwrite and every
        /// non-overwrite reaction give All, so the result means something only when the reaction is
        /// an overwrite.
        /// </summary>
        private static FileOverwriteCondition ToOverwriteCondition(BatchProblemReactions reaction)
        {
            switch (reaction)
            {
                case BatchProblemReactions.OverwriteIfDifferentChecksum:
                    return FileOverwriteCondition.DifferentChecksum;

                case BatchProblemReactions.OverwriteIfDifferentSize:
                    return FileOverwriteCondition.DifferentSize;

                case BatchProblemReactions.OverwriteIfOlder:
                    return FileOverwriteCondition.Older;

                default:
                    return FileOverwriteCondition.All;
            }
        }

        #endregion
        #region Get progessArgsUD from progressEventArgs

        /// <summary>
        /// Copies a problem's details into a fresh dictionary. Reaction is stored in split form:
        /// OverwriteIfDifferentSize is stored as Overwrite under Reaction and DifferentSize under
        /// OverwriteCondition, which ToBatchProblemReaction turns back into
        /// OverwriteIfDifferentSize. Add throws ArgumentException if two ProgressKey members used
        /// here share a value.
        /// </summary>
        public static Dictionary<int, object> BuildProblemDictionary(FileProblemArgs problemArgs)
        {
            var dictionary = new Dictionary<int, object>();
            dictionary.Add((int)ProgressKey.Action, problemArgs.Action);
            dictionary.Add((int)ProgressKey.Exception, problemArgs.Exception);
            dictionary.Add((int)ProgressKey.ProblemType, problemArgs.ProblemType);
            dictionary.Add((int)ProgressKey.LocalPath, problemArgs.LocalPath);
            dictionary.Add((int)ProgressKey.LocalItem, problemArgs.LocalItem);
            dictionary.Add((int)ProgressKey.RemotePath, problemArgs.RemotePath);
            dictionary.Add((int)ProgressKey.RemoteItem, problemArgs.RemoteItem);
            // ToIssueReaction throws for an unmapped reaction, so in that case no dictionary is
            // returned.
            dictionary.Add((int)ProgressKey.Reaction, ToIssueReaction(problemArgs.Reaction));
            // PossibleReactions goes through the flag converter, so it can hold several reactions
            // at once, unlike Reaction.
            dictionary.Add((int)ProgressKey.PossibleReactions, ToIssueReactionFlags(problemArgs.PossibleReactions));
            dictionary.Add((int)ProgressKey.OverwriteCondition, ToOverwriteCondition(problemArgs.Reaction));
            dictionary.Add((int)ProgressKey.NewName, problemArgs.NewName);
            dictionary.Add((int)ProgressKey.InvalidFileNameChars, problemArgs.InvalidFileNameChars);
            dictionary.Add((int)ProgressKey.RemoteChecksumType, problemArgs.RemoteChecksumType);
            dictionary.Add((int)ProgressKey.UserState, problemArgs.UserState);
            return dictionary;
        }
        /// <summary>
        /// Holds only state, action, item, totals and user state. Reading a progress key such as
        /// BytesTransferred from it through GetProgressValue throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, object> BuildScanningDictionary(DirectoryScanningState traversingState, TransferContext traverseInfo)
        {
            var dictionary = new Dictionary<int, object>();
            dictionary.Add((int)ProgressKey.State, traversingState);
            dictionary.Add((int)ProgressKey.Action, traverseInfo.Action);
            dictionary.Add((int)ProgressKey.Item, traverseInfo.Item);
            dictionary.Add((int)ProgressKey.FilesTotal, traverseInfo.FilesTotal);
            dictionary.Add((int)ProgressKey.BytesTotal, traverseInfo.BytesTotal);
            dictionary.Add((int)ProgressKey.UserState, traverseInfo.UserState);
            return dictionary;
        }
        /// <summary>
        /// Builds the fullest dictionary, with per-file and overall counts. ItemPercent is stored
        /// as given, while the overall percentage is computed here. The FileName key holds the
        /// context's SourcePath.
        /// </summary>
        public static Dictionary<int, object> BuildProgressDictionary(FileTransferProgressState transferProgressState, TransferContext bytesInfo, long additionalBytes, int itemPercent)
        {
            var dictionary = new Dictionary<int, object>();
            dictionary.Add((int)ProgressKey.State, transferProgressState);
            dictionary.Add((int)ProgressKey.Action, bytesInfo.Action);
            dictionary.Add((int)ProgressKey.Item, bytesInfo.Item);
            dictionary.Add((int)ProgressKey.FileName, bytesInfo.SourcePath);
            dictionary.Add((int)ProgressKey.CurrentFileBytesTotal, bytesInfo.CurrentFileBytesTotal);
            dictionary.Add((int)ProgressKey.CurrentFileBytesTransferred, bytesInfo.CurrentFileBytesTransferred);
            dictionary.Add((int)ProgressKey.FilesTotal, bytesInfo.FilesTotal);
            dictionary.Add((int)ProgressKey.FilesProcessed, bytesInfo.FilesProcessed);
            dictionary.Add((int)ProgressKey.FilesTransferred, bytesInfo.FilesTransferred);
            dictionary.Add((int)ProgressKey.BytesTotal, bytesInfo.BytesTotal);
            dictionary.Add((int)ProgressKey.BytesTransferred, bytesInfo.BytesTransferred);
            dictionary.Add((int)ProgressKey.ItemPercent, itemPercent);
            dictionary.Add((int)ProgressKey.BytesPerSecond, bytesInfo.BytesPerSecond);
            // Adds additionalBytes to the processed count before taking the percentage: 600
            // processed plus 150 additional of 1000 total gives 75.0.
            dictionary.Add((int)ProgressKey.TotalPercent, CalculatePercent(bytesInfo.BytesProcessed + additionalBytes, bytesInfo.BytesTotal) );
            dictionary.Add((int)ProgressKey.UserState, bytesInfo.UserState);
            return dictionary;
        }
        /// <summary>
        /// Carries no Action and no byte counts, only item and file counters.
        /// </summary>
        public static Dictionary<int, object> BuildDeleteProgressDictionary(DeleteProgressState deleteProgressState, TransferContext traverseInfo)
        {
            var dictionary = new Dictionary<int, object>();
            dictionary.Add((int)ProgressKey.State, deleteProgressState);
            dictionary.Add((int)ProgressKey.Item, traverseInfo.Item);
            dictionary.Add((int)ProgressKey.FilesTotal, traverseInfo.FilesTotal);
            dictionary.Add((int)ProgressKey.FilesProcessed, traverseInfo.FilesProcessed);
            dictionary.Add((int)ProgressKey.FilesTransferred, traverseInfo.FilesTransferred);
            dictionary.Add((int)ProgressKey.UserState, traverseInfo.UserState);
            return dictionary;
        }

        #endregion
    }
}
