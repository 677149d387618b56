/*
 * Turns transfer state into integer-keyed object dictionaries for progress, scan, delete and
 * problem events, and reads values back out of such dictionaries by key. Percentages are clamped
 * to the range 0 to 100, and some reply codes force a fixed item percent. Batch reactions are
 * mapped to and from transfer reactions. The four overwrite variants fold into one Overwrite
 * reaction, with the variant carried separately as an overwrite condition. Each Build method fills
 * a new dictionary on every call.
 */
using System;
using System.Collections.Generic;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    internal class EventArgsMapper
    {
        /// <summary>
        /// Returns processed as a share of total, kept within 0 to 100. A negative total gives 0.
        /// Processed at or above total gives 100, which also covers a zero total without dividing.
        /// For example, 250 of 1000 gives 25.
        /// </summary>
        public static double CalculatePercentage(long processed, long total)
        {
            if (total < 0L)
            {
                return 0d;
            }
            if (processed >= total)
            {
                return 100d;
            }
            double num = 100d * (double)processed / (double)total;
            if (num >= 100d)
            {
                return 100d;
            }
            // Catches a negative processed value, which would otherwise give a negative share.
            if (num <= 0d)
            {
                return 0d;
            }
            return num;
        }

        /// <summary>
        /// For List transfers, only Reply2 and Reply3 report 100 and every other code reports 0.
        /// For other transfers, the listed codes force 0 and any other code passes percent through,
        /// truncated toward zero, so 57.9 becomes 57.
        /// </summary>
        public static int GetProgressPercent(FileTransferType transferAction, ReplyCode replyCode, double percent)
        {
            if (transferAction == FileTransferType.List)
            {
                switch (replyCode)
                {
                    case ReplyCode.Reply2:
                    case ReplyCode.Reply3:
                        return 100;
                    default:
                        return 0;
                }
            }
            switch (replyCode)
            {
                case ReplyCode.Reply1:
                case ReplyCode.Reply16:
                case ReplyCode.Reply17:
                case ReplyCode.Reply18:
                case ReplyCode.Reply19:
                    return 0;
            }
            return (int)percent;
        }

        /// <summary>
        /// Returns default(T) when the data is not an int-keyed object dictionary. When it is one,
        /// a missing key throws KeyNotFoundException and a stored value of another type throws
        /// InvalidCastException.
        /// </summary>
        public static T GetEventValue<T>(object eventData, CommandCode key)
        {
            Dictionary<int, object> dictionary = eventData as Dictionary<int, object>;
            if (dictionary != null)
            {
                return (T)dictionary[(int)key];
            }
            return default(T);
        }

        /// <summary>
        /// Combines a transfer reaction and an overwrite condition into one batch reaction. The
        /// condition is read only for Overwrite, where a condition not listed throws. Any reaction
        /// not listed, Append included, also throws.
        /// </summary>
        public static BatchProblemReactions ToBatchProblemReactions(FileTransferIssueReaction transferProblemReaction, FileOverwriteCondition overwriteCondition)
        {
            switch (transferProblemReaction)
            {
                case FileTransferIssueReaction.Cancel:
                    return BatchProblemReactions.Cancel;
                case FileTransferIssueReaction.Fail:
                    return BatchProblemReactions.Fail;
                case FileTransferIssueReaction.Skip:
                    return BatchProblemReactions.Skip;
                case FileTransferIssueReaction.Overwrite:
                    switch (overwriteCondition)
                    {
                        case FileOverwriteCondition.All:
                            return BatchProblemReactions.Overwrite;
                        case FileOverwriteCondition.DifferentSize:
                            return BatchProblemReactions.OverwriteIfDifferentSize;
                        case FileOverwriteCondition.Older:
                            return BatchProblemReactions.OverwriteIfOlder;
                        case FileOverwriteCondition.DifferentChecksum:
                            return BatchProblemReactions.OverwriteIfDifferentChecksum;
                    }
                    throw new InvalidOperationException("Invalid OverwriteCondition.");
                case FileTransferIssueReaction.Retry:
                    return BatchProblemReactions.Retry;
                case FileTransferIssueReaction.Rename:
                    return BatchProblemReactions.Rename;
                case FileTransferIssueReaction.Resume:
                    return BatchProblemReactions.Resume;
                case FileTransferIssueReaction.FollowLink:
                    return BatchProblemReactions.FollowLink;
            }
            throw new InvalidOperationException("Invalid reaction.");
        }

        /// <summary>
        /// Maps one reaction back to a transfer reaction. All four overwrite variants become
        /// Overwrite, because ToOverwriteCondition reports the variant. Any value not listed throws
        /// NotImplementedException.
        /// </summary>
        private static FileTransferIssueReaction ToTransferReaction(BatchProblemReactions reaction)
        {
            switch (reaction)
            {
                case BatchProblemReactions.Overwrite:
                case BatchProblemReactions.OverwriteIfOlder:
                case BatchProblemReactions.OverwriteIfDifferentSize:
                case BatchProblemReactions.OverwriteIfDifferentChecksum:
                    return FileTransferIssueReaction.Overwrite;
                case BatchProblemReactions.Cancel:
                    return FileTransferIssueReaction.Cancel;
                case BatchProblemReactions.Fail:
                    return FileTransferIssueReaction.Fail;
                case BatchProblemReactions.Skip:
                    return FileTransferIssueReaction.Skip;
                case BatchProblemReactions.Retry:
                    return FileTransferIssueReaction.Retry;
                case BatchProblemReactions.Rename:
                    return FileTransferIssueReaction.Rename;
                case BatchProblemReactions.Resume:
                    return FileTransferIssueReaction.Resume;
                case BatchProblemReactions.FollowLink:
                    return FileTransferIssueReaction.FollowLink;
            }
            throw new NotImplementedException("Reaction is not implemented.");
        }

        /// <summary>
        /// Translates a flag set one flag at a time. Each recognised batch flag adds its transfer
        /// counterpart and is cleared, so any bit still set at the end is unrecognised and throws.
        /// All overwrite variants share one Overwrite bit, so Skip | OverwriteIfOlder yields Skip |
        /// Overwrite.
        /// </summary>
        private static FileTransferIssueReaction ToTransferReactions(BatchProblemReactions reactions)
        {
            // Starts with no flags, so an input of None returns this empty value.
            FileTransferIssueReaction fileTransferIssueReaction = 0;
            if ((reactions & BatchProblemReactions.AllOverwrites) != BatchProblemReactions.None)
            {
                fileTransferIssueReaction |= FileTransferIssueReaction.Overwrite;
                reactions &= ~BatchProblemReactions.AllOverwrites;
            }
            if ((reactions & BatchProblemReactions.Cancel) != BatchProblemReactions.None)
            {
                fileTransferIssueReaction |= FileTransferIssueReaction.Cancel;
                reactions &= ~BatchProblemReactions.Cancel;
            }
            if ((reactions & BatchProblemReactions.Fail) != BatchProblemReactions.None)
            {
                fileTransferIssueReaction |= FileTransferIssueReaction.Fail;
                reactions &= ~BatchProblemReactions.Fail;
            }
            if ((reactions & BatchProblemReactions.Skip) != BatchProblemReactions.None)
            {
                fileTransferIssueReaction |= FileTransferIssueReaction.Skip;
                reactions &= ~BatchProblemReactions.Skip;
            }
            if ((reactions & BatchProblemReactions.Retry) != BatchProblemReactions.None)
            {
                fileTransferIssueReaction |= FileTransferIssueReaction.Retry;
                reactions &= ~BatchProblemReactions.Retry;
            }
            if ((reactions & BatchProblemReactions.Rename) != BatchProblemReactions.None)
            {
                fileTransferIssueReaction |= FileTransferIssueReaction.Rename;
                reactions &= ~BatchProblemReactions.Rename;
            }
            if ((reactions & BatchProblemReactions.Resume) != BatchProblemReactions.None)
            {
                fileTransferIssueReaction |= FileTransferIssueReaction.Resume;
                reactions &= ~BatchProblemReactions.Resume;
            }
            if ((reactions & BatchProblemReactions.FollowLink) != BatchProblemReactions.None)
            {
                fileTransferIssueReaction |= FileTransferIssueReaction.FollowLink;
                reactions &= ~BatchProblemReactions.FollowLink;
            }
            if ((reactions & BatchProblemReactions.Append) != BatchProblemReactions.None)
            {
                fileTransferIssueReaction |= FileTransferIssueReaction.Append;
                reactions &= ~BatchProblemReactions.Append;
            }
            if (reactions != BatchProblemReactions.None)
            {
                throw new NotImplementedException("A reaction is not implemented.");
            }
            return fileTransferIssueReaction;
        }

        /// <summary>
        /// Recovers the detail lost when overwrite variants become Overwrite. Plain Overwrite and
        /// any non-overwrite reaction report All.
        /// </summary>
        private static FileOverwriteCondition ToOverwriteCondition(BatchProblemReactions reaction)
        {
            switch (reaction)
            {
                case BatchProblemReactions.OverwriteIfOlder:
                    return FileOverwriteCondition.Older;
                case BatchProblemReactions.OverwriteIfDifferentSize:
                    return FileOverwriteCondition.DifferentSize;
                case BatchProblemReactions.OverwriteIfDifferentChecksum:
                    return FileOverwriteCondition.DifferentChecksum;
                default:
                    return FileOverwriteCondition.All;
            }
        }

        /// <summary>
        /// The keys are the ProgressKey values the framework event args read.
        /// Dictionary.Add throws on a duplicate key, so each key may appear only once per method.
        /// </summary>
        public static Dictionary<int, object> BuildProblemArgs(FileProblemArgs problemArgs)
        {
            Dictionary<int, object> dictionary = new Dictionary<int, object>();
            dictionary.Add((int)ProgressKey.Action, problemArgs.Action);
            dictionary.Add((int)ProgressKey.Exception, problemArgs.Exception);
            dictionary.Add((int)ProgressKey.ProblemType, problemArgs.ProblemType);
            dictionary.Add((int)ProgressKey.LocalPath, problemArgs.LocalPath);
            dictionary.Add((int)ProgressKey.LocalItem, problemArgs.LocalItem);
            dictionary.Add((int)ProgressKey.RemotePath, problemArgs.RemotePath);
            dictionary.Add((int)ProgressKey.RemoteItem, problemArgs.RemoteItem);
            // Reaction and OverwriteCondition come from the same single batch reaction, so
            // ToBatchProblemReactions can rebuild it from these two entries. A Reaction holding
            // several flags throws at this point.
            dictionary.Add((int)ProgressKey.Reaction, ToTransferReaction(problemArgs.Reaction));
            // PossibleReactions may hold several flags, so it uses the flag-by-flag translation,
            // not the single-value one.
            dictionary.Add((int)ProgressKey.PossibleReactions, ToTransferReactions(problemArgs.PossibleReactions));
            dictionary.Add((int)ProgressKey.OverwriteCondition, ToOverwriteCondition(problemArgs.Reaction));
            dictionary.Add((int)ProgressKey.NewName, problemArgs.NewName);
            dictionary.Add((int)ProgressKey.InvalidFileNameChars, problemArgs.InvalidFileNameChars);
            dictionary.Add((int)ProgressKey.RemoteChecksumType, problemArgs.RemoteChecksumType);
            dictionary.Add((int)ProgressKey.UserState, problemArgs.UserState);
            return dictionary;
        }

        /// <summary>
        /// Scan data carries the state, action, item, file total and byte total, and no percentage.
        /// </summary>
        public static Dictionary<int, object> BuildScanArgs(DirectoryScanningState traversingState, CommandCompletion completion)
        {
            Dictionary<int, object> dictionary = new Dictionary<int, object>();
            dictionary.Add((int)ProgressKey.State, traversingState);
            dictionary.Add((int)ProgressKey.Action, completion.Action);
            dictionary.Add((int)ProgressKey.Item, completion.Item);
            dictionary.Add((int)ProgressKey.FilesTotal, completion.FilesTotal);
            dictionary.Add((int)ProgressKey.BytesTotal, completion.BytesTotal);
            dictionary.Add((int)ProgressKey.UserState, completion.UserState);
            return dictionary;
        }

        /// <summary>
        /// ItemPercent is stored exactly as passed in, and only TotalPercent is computed here.
        /// </summary>
        public static Dictionary<int, object> BuildProgressArgs(FileTransferProgressState transferProgressState, CommandCompletion completion, long bytesInProgress, int progressPercentage)
        {
            Dictionary<int, object> dictionary = new Dictionary<int, object>();
            dictionary.Add((int)ProgressKey.State, transferProgressState);
            dictionary.Add((int)ProgressKey.Action, completion.Action);
            dictionary.Add((int)ProgressKey.Item, completion.Item);
            dictionary.Add((int)ProgressKey.FileName, completion.EffectivePath);
            dictionary.Add((int)ProgressKey.CurrentFileBytesTotal, completion.CurrentFileBytesTotal);
            dictionary.Add((int)ProgressKey.CurrentFileBytesTransferred, completion.CurrentFileBytesTransferred);
            dictionary.Add((int)ProgressKey.FilesTotal, completion.FilesTotal);
            dictionary.Add((int)ProgressKey.FilesProcessed, completion.FilesProcessed);
            dictionary.Add((int)ProgressKey.FilesTransferred, completion.FilesTransferred);
            dictionary.Add((int)ProgressKey.BytesTotal, completion.BytesTotal);
            dictionary.Add((int)ProgressKey.BytesTransferred, completion.BytesTransferred);
            dictionary.Add((int)ProgressKey.ItemPercent, progressPercentage);
            dictionary.Add((int)ProgressKey.BytesPerSecond, completion.BytesPerSecond);
            // Adds bytesInProgress to the bytes already processed before dividing by the byte
            // total. For example, 400 processed plus 100 in progress out of 1000 gives 50.
            dictionary.Add((int)ProgressKey.TotalPercent, CalculatePercentage(completion.BytesProcessed + bytesInProgress, completion.BytesTotal));
            dictionary.Add((int)ProgressKey.UserState, completion.UserState);
            return dictionary;
        }

        /// <summary>
        /// Delete data has no Action or byte entries, so GetEventValue on those keys throws
        /// KeyNotFoundException for this dictionary.
        /// </summary>
        public static Dictionary<int, object> BuildDeleteArgs(DeleteProgressState deleteProgressState, CommandCompletion completion)
        {
            Dictionary<int, object> dictionary = new Dictionary<int, object>();
            dictionary.Add((int)ProgressKey.State, deleteProgressState);
            dictionary.Add((int)ProgressKey.Item, completion.Item);
            dictionary.Add((int)ProgressKey.FilesTotal, completion.FilesTotal);
            dictionary.Add((int)ProgressKey.FilesProcessed, completion.FilesProcessed);
            dictionary.Add((int)ProgressKey.FilesTransferred, completion.FilesTransferred);
            dictionary.Add((int)ProgressKey.UserState, completion.UserState);
            return dictionary;
        }
    }
}
