using System;
using System.Collections.Generic;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    /// <summary>
    /// Provides helper methods, non-visible to assemblies using this module.
    /// </summary>
    internal class TransferHelpers
    {
        /// <summary>
        /// Calculates the percentage completed.
        /// </summary>
        /// <param name="processed">Number of bytes completed or estimated.</param>
        /// <param name="total">Number of bytes total.</param>
        /// <returns>Percentage completed between 0 and 100.</returns>
        public static double CalculatePercent(long processed, long total)
        {
            // Nothing in, nothing out.
            if (total < 0)
            {
                // A negative total yields 0 rather than dividing by it; a zero total falls through
                // to the next check and reports 100 for any non-negative processed count.
                return 0;
            }

            // Everything or more out.
            if (processed >= total)
            {
                // Also covers processed beyond total, so overshoot from estimates never reports
                // above 100.
                return 100.0;
            }

            // The multiplication happens in double, so large byte counts cannot overflow long; for
            // example 512 of 2048 bytes gives 100.0 * 512 / 2048 = 25.0.
            double percent = 100.0 * processed / total;

            // Mathematical overflow.

            if (percent >= 100.0)
            {
                return 100.0;
            }
            else
            {
                // Negative processed counts with a positive total would give a negative
                // percentage, which is clamped to 0 here.
                if (percent <= 0.0)
                {
                    return 0.0;
                }
                else
                {
                    return percent;
                }
            }
        }

        /// <summary>
        /// Manages scaling the percentage.
        /// </summary>
        /// <param name="transferType">File transfer action.</param>
        /// <param name="status">Current file transfer action.</param>
        /// <param name="percent">Percentage completed in the range 0-100.</param>
        /// <returns>Overall percentage according to the scale, the method was called with.</returns>
        public static int GetPercentForAction(FileTransferType transferType, TransferStatus status, double percent)
        {
            // Listings report no partial progress: the result is either 0 or 100, and the incoming
            // percent is ignored.
            if (transferType == FileTransferType.Listing)
            {
                TransferStatus listingStatus = status;

                switch(listingStatus)
                {
                    case TransferStatus.Completed:
                    case TransferStatus.Finished: return 100;
                    default: return 0;
                }
            }
            // Overall bar.
            else
            {
                TransferStatus transferStatus = status;

                // Preparatory states report 0 so the overall bar does not move before actual
                // transfer starts, whatever percent is passed in.
                switch(transferStatus)
                {
                    case TransferStatus.Idle:
                    case TransferStatus.Preparing:
                    case TransferStatus.Scanning:
                    case TransferStatus.Resolving:
                    case TransferStatus.Waiting: return 0;
                    default:
                    {
                        // The cast truncates toward zero, so 99.9 reports as 99 and 100 is reached
                        // only at a full 100.0.
                        return (int)percent;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a linked value of a transfer event argument.
        /// Uses the object parameter to store event arguments.
        /// </summary>
        /// <typeparam name="T">Type of requested linked value.</typeparam>
        /// <param name="args">Transfer event arguments. May not be of expected type.</param>
        /// <param name="key">Link identifier.</param>
        /// <returns>Casted value.</returns>
        public static T GetValue<T>(object args, ProgressKey key)
        {
            // A caller passing anything other than a map built by the Create*Map methods gets
            // default(T) instead of an exception.
            Dictionary<int, object> values = args as Dictionary<int, object>;

            if (values == null)
            {
                return default(T);
            }
            else
            {
                // Throws KeyNotFoundException when the map lacks the key (for example
                // CurrentFileBytesTotal in a scanning map), and InvalidCastException when T does
                // not match the stored type.
                return (T)values[(int)key];
            }
        }

        #region Reactions

        /// <summary>
        /// Converts a file transfer issue event reaction to a batch-mode issue reaction.
        /// </summary>
        /// <param name="reaction">File transfer issue event reaction.</param>
        /// <param name="condition">File transfer issue overwrite condition.</param>
        /// <returns>Batch-mode issue reaction.</returns>
        public static BatchProblemReactions ToBatchReaction
            (FileTransferIssueReaction reaction, FileOverwriteCondition condition)
        {
            // Single-value mapping: a combined flags value matches no case and throws.
            FileTransferIssueReaction transferReaction = reaction;

            switch (transferReaction)
            {
                case FileTransferIssueReaction.Skip: return BatchProblemReactions.Skip;
                case FileTransferIssueReaction.Cancel: return BatchProblemReactions.Cancel;
                case FileTransferIssueReaction.Fail: return BatchProblemReactions.Fail;
                case FileTransferIssueReaction.Retry: return BatchProblemReactions.Retry;
                case FileTransferIssueReaction.Overwrite:
                    // The overwrite condition is consulted only for Overwrite; it refines that one
                    // reaction into one of four batch variants.
                    FileOverwriteCondition overwriteCondition = condition;

                    switch(overwriteCondition)
                    {
                        case FileOverwriteCondition.None: return BatchProblemReactions.Overwrite;
                        case FileOverwriteCondition.SizeDiffers: return BatchProblemReactions.OverwriteIfDifferentSize;
                        case FileOverwriteCondition.Older: return BatchProblemReactions.OverwriteIfOlder;
                        case FileOverwriteCondition.ChecksumDiffers: return BatchProblemReactions.OverwriteIfDifferentChecksum;
                        // Any condition outside the four handled values is rejected rather than
                        // treated as an unconditional overwrite.
                        default: throw new InvalidOperationException("Invalid OverwriteCondition.");
                    }

                case FileTransferIssueReaction.FollowLink: return BatchProblemReactions.FollowLink;
                case FileTransferIssueReaction.Resume: return BatchProblemReactions.Resume;
                case FileTransferIssueReaction.Rename: return BatchProblemReactions.Rename;
                default: throw new InvalidOperationException("Invalid reaction.");
            }
        }

        /// <summary>
        /// Converts a batch-mode issue reaction to a transfer event issue reaction.
        /// If the reaction is combined, one of the reactions is returned.
        /// </summary>
        /// <param name="reactions">Batch-mode issue reaction.</param>
        /// <returns>File transfer issue event reaction.</returns>
        private static FileTransferIssueReaction ToTransferReaction(BatchProblemReactions reactions)
        {
            // Accepts exactly one reaction; all four overwrite variants collapse into Overwrite,
            // and the lost condition is recovered separately by ToOverwriteCondition.
            BatchProblemReactions batchReaction = reactions;

            switch(batchReaction)
            {
                case BatchProblemReactions.Skip: return FileTransferIssueReaction.Skip;
                case BatchProblemReactions.Cancel: return FileTransferIssueReaction.Cancel;
                case BatchProblemReactions.Fail: return FileTransferIssueReaction.Fail;
                case BatchProblemReactions.Retry: return FileTransferIssueReaction.Retry;
                case BatchProblemReactions.Overwrite:
                case BatchProblemReactions.OverwriteIfOlder:
                case BatchProblemReactions.OverwriteIfDifferentSize:
                case BatchProblemReactions.OverwriteIfDifferentChecksum:
                    return FileTransferIssueReaction.Overwrite;
                case BatchProblemReactions.FollowLink: return FileTransferIssueReaction.FollowLink;
                case BatchProblemReactions.Resume: return FileTransferIssueReaction.Resume;
                case BatchProblemReactions.Rename: return FileTransferIssueReaction.Rename;
                // Combined flag values and Append end up here; ToTransferReactions is the variant
                // that handles combinations.
                default: throw new NotImplementedException("Reaction is not implemented.");
            }
        }

        /// <summary>
        /// Converts a batch-mode issue reaction to a transfer event issue reaction.
        /// </summary>
        /// <param name="reactions">Batch-mode issue reaction.</param>
        /// <returns>File transfer issue event reaction.</returns>
        private static FileTransferIssueReaction ToTransferReactions(BatchProblemReactions reactions)
        {
            // Each recognised batch flag is translated and then cleared, so whatever is left at
            // the end is a flag with no counterpart.
            FileTransferIssueReaction result = 0;

            // Any of the overwrite variants maps to the single Overwrite flag; the variants are
            // not distinguishable in the result.
            if ((reactions & BatchProblemReactions.AllOverwrites)
                    != 0)
            {
                result |= FileTransferIssueReaction.Overwrite;
                reactions =
                    reactions & ~BatchProblemReactions.AllOverwrites;
            }

            if ((reactions & BatchProblemReactions.Cancel) != 0)
            {
                result |= FileTransferIssueReaction.Cancel;
                reactions =
                    reactions & ~BatchProblemReactions.Cancel;
            }

            if ((reactions & BatchProblemReactions.Fail) != 0)
            {
                result |= FileTransferIssueReaction.Fail;
                reactions =
                    reactions & ~BatchProblemReactions.Fail;
            }

            if ((reactions & BatchProblemReactions.Skip) != 0)
            {
                result |= FileTransferIssueReaction.Skip;
                reactions =
                    reactions & ~BatchProblemReactions.Skip;
            }

            if ((reactions & BatchProblemReactions.Retry) != 0)
            {
                result |= FileTransferIssueReaction.Retry;
                reactions =
                    reactions & ~BatchProblemReactions.Retry;
            }

            if ((reactions & BatchProblemReactions.Rename) != 0)
            {
                result |= FileTransferIssueReaction.Rename;
                reactions =
                    reactions & ~BatchProblemReactions.Rename;
            }

            if ((reactions & BatchProblemReactions.Resume) != 0)
            {
                result |= FileTransferIssueReaction.Resume;
                reactions =
                    reactions & ~BatchProblemReactions.Resume;
            }

            if ((reactions & BatchProblemReactions.FollowLink) != 0)
            {
                result |= FileTransferIssueReaction.FollowLink;
                reactions =
                    reactions & ~BatchProblemReactions.FollowLink;
            }

            if ((reactions & BatchProblemReactions.Append) != 0)
            {
                result |= FileTransferIssueReaction.Append;
                reactions =
                    reactions & ~BatchProblemReactions.Append;
            }

            // Leftover bits mean a batch flag this method does not translate, so it throws instead
            // of silently dropping the flag.
            if (reactions != (BatchProblemReactions)0)
            {
                throw new NotImplementedException("A reaction is not implemented.");
            }

            return result;
        }

        /// <summary>
        /// Converts a batch-mode issue reaction to a transfer event file overwrite condition.
        /// </summary>
        /// <param name="reactions">Batch-mode issue reaction.</param>
        /// <returns>File transfer issue event file overwrite condition.</returns>
        private static FileOverwriteCondition ToOverwriteCondition(BatchProblemReactions reactions)
        {
            // Plain Overwrite and every non-overwrite reaction both give None, so None alone does
            // not show that an overwrite was chosen.
            BatchProblemReactions batchReaction = reactions;

            switch (batchReaction)
            {
                case BatchProblemReactions.OverwriteIfDifferentChecksum: return FileOverwriteCondition.ChecksumDiffers;
                case BatchProblemReactions.OverwriteIfDifferentSize: return FileOverwriteCondition.SizeDiffers;
                case BatchProblemReactions.OverwriteIfOlder: return FileOverwriteCondition.Older;
                default: return FileOverwriteCondition.None;
            }
        }

        #endregion

        #region Event argument transformations.

        /// <summary>
        /// Gets a dictionary of all properties of an issue event argument.
        /// </summary>
        /// <param name="args">Issue event arguments.</param>
        /// <returns>Dictionary of all available event argument properties.</returns>
        public static Dictionary<int, object> CreateProblemArgsMap(FileProblemEventArgs args)
        {
            // Each key is added once; Dictionary.Add throws on a duplicate, so a key must not
            // appear twice in one map.
            Dictionary<int, object> values = new Dictionary<int, object>();

            // TransferActionBase
            values.Add((int)ProgressKey.Action, args.Action);

            // FileTransferIssueEventArgs
            values.Add((int)ProgressKey.Exception, args.Exception);
            values.Add((int)ProgressKey.ProblemType, args.ProblemType);
            values.Add((int)ProgressKey.LocalPath, args.LocalPath);
            values.Add((int)ProgressKey.LocalItem, args.LocalItem);
            values.Add((int)ProgressKey.RemotePath, args.RemotePath);
            values.Add((int)ProgressKey.RemoteItem, args.RemoteItem);
            // Reaction goes through the single-value converter, which throws if it holds combined
            // flags; PossibleReactions goes through the flags converter.
            values.Add((int)ProgressKey.Reaction, ToTransferReaction(args.Reaction));

            values.Add((int)ProgressKey.PossibleReactions, ToTransferReactions(args.PossibleReactions));
            // Stored next to Reaction so the conditional overwrite variant can be rebuilt with
            // ToBatchReaction.
            values.Add((int)ProgressKey.OverwriteCondition, ToOverwriteCondition(args.Reaction));

            values.Add((int)ProgressKey.NewName, args.NewName);

            values.Add((int)ProgressKey.InvalidFileNameChars, args.InvalidFileNameChars);

            values.Add((int)ProgressKey.RemoteChecksumType, args.RemoteChecksumType);

            // EventArgs
            values.Add((int)ProgressKey.UserState, args.UserState);

            return values;
        }

        /// <summary>
        /// Gets a dictionary of all properties of a directory scanning event argument.
        /// </summary>
        /// <param name="state">Directory scanning state.</param>
        /// <param name="operation">Transfer progress event arguments to be converted.</param>
        /// <returns>Dictionary of all available event argument properties.</returns>
        public static Dictionary<int, object> CreateScanningArgsMap(DirectoryScanningState state, TransferOperation operation)
        {
            // Carries only the totals known while scanning; readers asking for transfer-only keys
            // get KeyNotFoundException from GetValue.
            Dictionary<int, object> values = new Dictionary<int, object>();

            // DirectoryScanningEventArgs
            values.Add((int)ProgressKey.State, state);

            // TransferActionBase
            values.Add((int)ProgressKey.Action, operation.Action);

            // FileSystemInformationEventArgsBase
            values.Add((int)ProgressKey.Item, operation.Item);

            // TransferProgressEventArgs
            values.Add((int)ProgressKey.FilesTotal, operation.FilesTotal);
            values.Add((int)ProgressKey.BytesTotal, operation.BytesTotal);

            // EventArgs
            values.Add((int)ProgressKey.UserState, operation.UserState);

            return values;
        }

        /// <summary>
        /// Gets a dictionary of all properties of a transfer progress event argument.
        /// </summary>
        /// <param name="state">Transfer progress state.</param>
        /// <param name="operation">Transfer progress event arguments to be converted.</param>
        /// <param name="currentFileBytes">Bytes processed by the current file.</param>
        /// <param name="currentFilePercent">Percentage done of the current file.</param>
        /// <returns>Dictionary of all available event argument properties.</returns>
        public static Dictionary<int, object> CreateTransferProgressMap
            (FileTransferProgressState state, TransferOperation operation, long currentFileBytes, int currentFilePercent)
        {
            Dictionary<int, object> values = new Dictionary<int, object>();

            // FileTransferProgressEventArgs
            values.Add((int)ProgressKey.State, state);

            // TransferActionBase
            values.Add((int)ProgressKey.Action, operation.Action);

            // FileSystemInformationEventArgsBase
            values.Add((int)ProgressKey.Item, operation.Item);
            values.Add((int)ProgressKey.DestinationPath, operation.DestinationPath);

            // TransferProgressEventArgs
            values.Add((int)ProgressKey.CurrentFileBytesTotal, operation.CurrentFileBytesTotal);
            values.Add((int)ProgressKey.CurrentFileBytesTransferred, operation.CurrentFileBytesTransferred);

            values.Add((int)ProgressKey.FilesTotal, operation.FilesTotal);
            values.Add((int)ProgressKey.FilesProcessed, operation.FilesProcessed);
            values.Add((int)ProgressKey.FilesTransferred, operation.FilesTransferred);

            values.Add((int)ProgressKey.BytesTotal, operation.BytesTotal);
            values.Add((int)ProgressKey.BytesTransferred, operation.BytesTransferred);

            values.Add((int)ProgressKey.CurrentFilePercentage, currentFilePercent);
            values.Add((int)ProgressKey.BytesPerSecond, operation.BytesPerSecond);

            // FileTransferEventArgs
            values.Add((int)ProgressKey.TotalPercentage, CalculatePercent(operation.BytesProcessed + currentFileBytes, operation.BytesTotal));

            // EventArgs
            values.Add((int)ProgressKey.UserState, operation.UserState);

            return values;
        }

        /// <summary>
        /// Gets a dictionary of all properties of a delete progress event argument.
        /// </summary>
        /// <param name="state">Delete progress state.</param>
        /// <param name="operation">Transfer progress event arguments to be converted.</param>
        /// <returns>Dictionary of all available event argument properties.</returns>
        public static Dictionary<int, object> CreateDeleteProgressMap(DeleteProgressState state, TransferOperation operation)
        {
            // Deletion carries no Action or byte counts; only file counts are present.
            Dictionary<int, object> values = new Dictionary<int, object>();

            // FileDeleteProgressEventArgs
            values.Add((int)ProgressKey.State, state);
            
            // FileSystemInformationEventArgsBase
            values.Add((int)ProgressKey.Item, operation.Item);

            // TransferProgressEventArgs
            values.Add((int)ProgressKey.FilesTotal, operation.FilesTotal);

            values.Add((int)ProgressKey.FilesProcessed, operation.FilesProcessed);
            values.Add((int)ProgressKey.FilesTransferred, operation.FilesTransferred);

            // EventArgs
            values.Add((int)ProgressKey.UserState, operation.UserState);

            return values;
        }

        #endregion // Event argument transformations.
    }
}
