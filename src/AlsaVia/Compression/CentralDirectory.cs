/*
 * Keeps the ZIP archive's central directory in memory as entries sorted by local header offset,
 * along with a path tree and an item collection that are updated together as items are added,
 * removed or re-indexed. During the initial read, entries are added and their header sizes summed;
 * Commit is then called once to set each entry's data limit and reconcile the end record held in
 * Context.Header. Later edits adjust that record and lower one of two watermark indexes;
 * SaveChanges writes only from those indexes onward. RunOperation compacts the file by sliding
 * local entries to the packed offsets computed by PrepareShrink, reporting progress through
 * Report.
 */
using System;
using System.Collections.Generic;

using AlsaVia.Compression.Exceptions;
using AlsaVia.IO;
using AlsaVia.Threading;

namespace AlsaVia.Compression
{
    /// <summary>
    /// Also acts as the progress reporter that is passed to ArchiveStream.MoveData while entries
    /// are being moved.
    /// </summary>
    internal class CentralDirectory : IProgressReporter<ZipShrinkProgressEventArgs>
    {
        public readonly ZipCentralDirectory Context;
        private readonly ZipTree tree;
        private readonly ZipItemCollection items;
        public readonly ZipItem ArchiveItem;
        private readonly List<ArchiveEntry> entries;
        /// <summary>
        /// Sum of HeaderSize over entries added before Commit; Commit stores it as the directory
        /// size.
        /// </summary>
        private uint headersSize;
        /// <summary>
        /// Set by Commit; AddEntry and SaveChanges behave differently before and after it.
        /// </summary>
        private bool isRead;
        private bool isChanged;
        /// <summary>
        /// Reports whether Commit finished while changes were still pending; any later assignment
        /// to IsChanged clears it.
        /// </summary>
        private bool isCommitted;
        /// <summary>
        /// Lowest entry index whose central header changed without changing size, so it can be
        /// rewritten in place.
        /// </summary>
        private int firstDirtyIndex;
        /// <summary>
        /// Lowest entry index from which every central header must be rewritten in sequence,
        /// because a size or position before it shifted.
        /// </summary>
        private int firstRewriteIndex;

        public CentralDirectory(ZipCentralDirectory context)
        {
            Context = context;
            ArchiveItem = new ZipItem(ArchiveEntry.CreateRoot(context));
            entries = new List<ArchiveEntry>();
            items = new ZipItemCollection();
            tree = new ZipTree(this);
            // int.MaxValue in both watermarks means nothing is pending; Commit clamps the rewrite
            // mark to Count.
            firstDirtyIndex = firstRewriteIndex = int.MaxValue;
        }

        public ZipArchive Archive
        {
            get { return Context.Archive; }
        }

        public ArchiveEntry this[int index]
        {
            get { return entries[index]; }
        }

        public int Count
        {
            get { return entries.Count; }
        }

        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
            private set
            {
                isChanged = value;
                isCommitted = false;
            }
        }

        public bool IsCommitted
        {
            get { return isCommitted; }
        }

        public ArchiveOperationResult Reset()
        {
            var archiveOperationResult = new ArchiveOperationResult();
            for (int i = 0; i < entries.Count; i++)
            {
                // Directories are left out of the totals, so only files are counted as affected.
                if (entries[i].ItemType != ArchiveItemType.Directory)
                {
                    archiveOperationResult.FilesAffected += 1;
                    archiveOperationResult.FilesCompressedLength += entries[i].CompressedLength;
                    archiveOperationResult.FilesUncompressedLength += entries[i].UncompressedLength;
                }
            }

            // Subtracting the current count brings the entry count to zero.
            Context.Header.AdjustEntryCount(-Context.Header.EntryCount);
            Context.Header.DirectoryOffset = 0;
            Context.Header.DirectorySize = 0;
            entries.Clear();
            items.ClearItems();
            tree.Reset();

            // The whole directory must be rewritten from its start, which is now offset 0.
            firstRewriteIndex = 0;
            IsChanged = true;

            return archiveOperationResult;
        }

        public void Commit()
        {
            // Commit runs once; a second call throws rather than recomputing the limits.
            if (isRead)
                throw new ZipException("Cannot perform operation. Initial read was already performed.", ArchiveProblemType.InternalError);
            isRead = true;
            if (firstRewriteIndex > entries.Count)
                firstRewriteIndex = entries.Count;

            // Each entry's data may extend up to the next entry's local header; the last entry may
            // extend up to the directory. For example, if the next header is at 500 and BaseOffset
            // is 20, the limit is 520.
            int i = entries.Count - 1;
            for (int j = 0; j < i; j++)
                entries[j].SetDataLimit(Context.Header.BaseOffset + entries[j + 1].LocalHeaderOffset);
            if (i >= 0)
                entries[i].SetDataLimit(Context.Header.DirectoryPosition);

            if (!Archive.IsReadOnly)
            {
                // The directory should start right where the last local entry ends, or at 0 if
                // there are no entries.
                long num2 = 0L;
                if (i >= 0)
                    num2 = entries[i].LocalHeader.EndOffset;
                // When the offset and count already match, only a wrong size needs correcting.
                // Marking Count rewrites no entry headers, only the end record.
                if (Context.Header.DirectoryOffset == num2 && Context.Header.EntryCount == entries.Count)
                {
                    if (Context.Header.DirectorySize != headersSize)
                    {
                        Context.Header.DirectorySize = headersSize;
                        MarkRewrite(entries.Count);
                    }
                }
                else
                {
                    // Otherwise the end record is rebuilt from the values read, and every header
                    // is marked for rewriting.
                    Context.Header.DirectoryOffset = num2;
                    Context.Header.DirectorySize = headersSize;
                    Context.Header.AdjustEntryCount(entries.Count - Context.Header.EntryCount);
                    MarkRewrite(0);
                }
            }
            // Links are resolved only after all items exist, so their targets can be found.
            for (int j = 0; j < items.Count; j++)
            {
                if (items[j].IsLink)
                    items[j].Entry.ResolveLink(items[j]);
            }
            isCommitted = isChanged;
        }

        public ZipItem CreateItem(ArchiveEntry entry)
        {
            ZipItem zipItem = tree.Add(entry);
            if (zipItem != null)
            {
                items.AddItem(zipItem);
                // Virtual items such as implied directories get a tree node but no directory
                // entry.
                if (zipItem.Entry.HasHeader)
                    AddEntry(zipItem.Entry);
            }
            return zipItem;
        }

        public void AddEntry(ArchiveEntry entry)
        {
            if (!entry.HasHeader)
                throw new ZipException("Cannot perform operation. Item is virtual.", ArchiveProblemType.InternalError);
            // After Commit, the new entry's local data is placed before the directory, so the
            // directory moves down by its stored length and grows by its header.
            if (isRead)
            {
                Context.Header.DirectoryOffset += entry.LocalHeader.StoredLength;
                Context.Header.DirectorySize += entry.HeaderSize;
                Context.Header.AdjustEntryCount(1L);
                MarkRewrite(0);
            }
            else
            {
                headersSize += entry.HeaderSize;
            }
            // Appending in offset order skips the search in the usual case of headers read in file
            // order.
            if ((entries.Count == 0) || (entry.LocalHeaderOffset > entries[entries.Count - 1].LocalHeaderOffset))
            {
                entries.Add(entry);
                return;
            }
            // BinarySearch uses ArchiveEntry's own comparison and relies on it matching the
            // LocalHeaderOffset order kept here; a hit means a duplicate offset.
            int index = entries.BinarySearch(entry);
            if (index >= 0)
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("There are two central directory headers referring to the same local header.", ArchiveProblemType.CorruptedArchive));
            // The complement of a negative result is the insertion point that keeps the list
            // sorted.
            index = ~index;
            entries.Insert(index, entry);
            if (!isRead)
                MarkRewrite(index);
        }

        private void MarkDirty(int index)
        {
            if (index < firstDirtyIndex)
                firstDirtyIndex = index;
            IsChanged = true;
        }

        private void MarkRewrite(int index)
        {
            if (index < firstRewriteIndex)
                firstRewriteIndex = index;
            IsChanged = true;
        }

        public void InvalidateAll()
        {
            MarkRewrite(0);
        }

        public void UpdateHeader(ArchiveEntry entry, bool sizeChanged, uint oldSize)
        {
            if (!entry.HasHeader)
                throw new ZipException("Cannot perform operation. Cannot change virtual header.", ArchiveProblemType.InternalError);
            // A header that changed size shifts every header after it, so those headers need a
            // sequential rewrite; otherwise only this header is refreshed in place.
            if (sizeChanged)
            {
                Context.Header.DirectorySize = Context.Header.DirectorySize + entry.HeaderSize - oldSize;
                MarkRewrite(entries.BinarySearch(entry));
            }
            else
                MarkDirty(entries.BinarySearch(entry));
        }

        public bool RemoveItem(ArchiveEntry entry)
        {
            if (entry.IsRoot)
                throw new ZipException("Cannot delete root directory.", ArchiveProblemType.InternalError);
            if (entry.IsDeleted)
                throw new ZipException("Cannot perform operation. Item is already deleted.", ArchiveProblemType.InternalError);
            // Only empty directories can be removed; children must be deleted first.
            if ((entry.ItemType == ArchiveItemType.Directory) && (((ZipTree.DirectoryNode)entry.Node).ChildCount > 0))
                throw new ZipException(string.Format(Localization.Culture, "Directory ('{0}') is not empty.", entry.Path), ArchiveProblemType.InternalError);
            tree.Remove(entry);
            bool flag2 = false;
            if (entry.HasHeader)
            {
                Context.Header.DirectorySize -= entry.HeaderSize;
                Context.Header.AdjustEntryCount(-1L);
                int index = entries.BinarySearch(entry);
                entries.RemoveAt(index);
                // When the removed entry was last, the directory moves back to the end of the new
                // last entry, or to 0 if none remain.
                if (index == entries.Count)
                {
                    if (entries.Count == 0)
                        Context.Header.DirectoryOffset = 0L;
                    else
                        Context.Header.DirectoryOffset = entries[index - 1].LocalHeader.EndOffset;
                    MarkRewrite(0);
                }
                else
                {
                    // True tells the caller that the entry removed was not the last one, so the
                    // later entries stay where they are until they are moved.
                    flag2 = true;
                    MarkRewrite(index);
                }
            }
            items.RemoveItem(entry.Node.Item);
            entry.MarkDeleted();
            return flag2;
        }

        public ZipItemCollection GetItems()
        {
            return items;
        }

        public ZipItemCollection FindItems(string path)
        {
            return tree.GetDirectoryItems(path);
        }

        public ZipItem FindItem(string path)
        {
            return tree.Find(path);
        }

        public void RemoveFromIndex(ArchiveEntry entry)
        {
            tree.Remove(entry);
        }

        public void AddToIndex(ArchiveEntry entry)
        {
            tree.Reparent(entry);
        }

        private ZipShrinkProgressEventArgs PrepareShrink(ArchiveOperation operation)
        {
            long num3 = 0L;
            int num = 0;
            long num2 = 0L;
            long num5 = 0L;
            // num5 is the packed offset: each entry's target is the sum of the Lengths of the
            // entries before it. Entries of length 100 and 50 get targets 0, 100 and 150.
            for (int i = 0; i < entries.Count; i++)
            {
                // A changed offset alters this central header and shifts the ones after it, so the
                // rewrite mark is lowered here.
                if (entries[i].UpdateOffset(num5))
                    MarkRewrite(i);
                if (entries[i].CheckHeaderChanged())
                    MarkDirty(i);
                if (entries[i].LocalHeader.NeedsMove)
                {
                    num++;
                    num2 += entries[i].LocalHeader.Length;
                }
                num5 += entries[i].LocalHeader.Length;
                num3 += entries[i].HeaderSize;
            }
            // The packed directory starts right after the last packed entry.
            if (Context.Header.DirectoryOffset != num5)
            {
                Context.Header.DirectoryOffset = num5;
                MarkRewrite(0);
            }
            Context.Header.DirectorySize = num3;
            return new ZipShrinkProgressEventArgs(operation, num, num2);
        }

        public void RunOperation(ArchiveOperation operation)
        {
            var eventArgs = PrepareShrink(operation);

            // Forward passes move entries that slide toward lower offsets once their predecessor
            // has moved. Backward passes handle entries whose target overlaps a later entry until
            // that entry has moved first.
            while (eventArgs.ItemsTotal > eventArgs.ItemsProcessed)
            {
                for (int i = 0; i < Count; i++)
                {
                    if (TryMoveEntry(i, eventArgs) && eventArgs.ItemsTotal == eventArgs.ItemsProcessed)
                        return;
                }

                for (int i = Count - 1; i >= 0; i--)
                {
                    if (TryMoveEntry(i, eventArgs) && eventArgs.ItemsTotal == eventArgs.ItemsProcessed)
                        return;
                }
            }
        }

        private bool TryMoveEntry(int index, ZipShrinkProgressEventArgs args)
        {
            ArchiveEntry item = entries[index];
            if (item.LocalHeader.NeedsMove && CanMove(index))
            {
                // Progress counts the whole local entry, while MoveData copies DataLength bytes
                // and EndItem accounts for HeaderLength, presumably written by MoveTo.
                args.BeginItem(item.LocalHeader.Length);
                Archive.ArchiveStream.MoveData(this, args, item.LocalHeader.Position, item.LocalHeader.TargetPosition, item.LocalHeader.DataLength);
                // MoveTo records the new offset and position, so later CanMove checks see the
                // updated layout.
                item.LocalHeader.MoveTo(item.LocalHeader.TargetOffset, item.LocalHeader.TargetPosition);
                args.EndItem(item.LocalHeader.HeaderLength);
                if (Archive.HasShrinkProgressHandlers)
                    Archive.RaiseEvent(new ItemEventHandler<ZipShrinkProgressEventArgs>(Archive.OnShrinkProgress), args.Clone());
                return true;
            }
            return false;
        }

        void IProgressReporter<ZipShrinkProgressEventArgs>.Report(ZipShrinkProgressEventArgs args, long bytes)
        {
            // ReportProgress decides whether this amount of progress should raise an event; a
            // clone is sent so that handlers do not see later updates.
            if (args.ReportProgress(bytes, Archive.HasShrinkProgressHandlers))
                Archive.RaiseEvent(new ItemEventHandler<ZipShrinkProgressEventArgs>(Archive.OnShrinkProgress), args.Clone());
        }

        private bool CanMove(int index)
        {
            // The target must not overlap the previous entry's current end, for example a
            // predecessor ending at 120 blocks a target of 100.
            if ((index > 0) && (entries[index - 1].LocalHeader.EndOffset > entries[index].LocalHeader.TargetOffset))
                return false;
            // The target region must also end at or before the next entry's current start.
            if (((index + 1) < entries.Count) && (entries[index].LocalHeader.TargetEndOffset > entries[index + 1].LocalHeader.Offset))
                return false;
            return true;
        }

        public void SaveChanges(EntryLocation location)
        {
            // Watermarks and data limits are valid only after Commit.
            if (!isRead)
                throw new ZipException("Cannot perform operation. ZIP archive was not read completely.", ArchiveProblemType.InternalError);
            if (IsChanged && (location != EntryLocation.None))
            {
                IsChanged = false;
                // Headers below the rewrite mark keep their size and position, so only the ones
                // flagged as changed are written in place.
                for (int i = firstDirtyIndex; i < firstRewriteIndex; i++)
                {
                    if (entries[i].IsHeaderChanged)
                        entries[i].RewriteHeader();
                }

                // Sequential writing starts right after the last header that is still valid, or at
                // the directory start if everything is rewritten.
                if (firstRewriteIndex == 0)
                    Archive.ArchiveStream.Seek(Context.Header.DirectoryPosition, System.IO.SeekOrigin.Begin);
                else
                    Archive.ArchiveStream.Seek(entries[firstRewriteIndex - 1].HeaderPosition + entries[firstRewriteIndex - 1].HeaderSize, System.IO.SeekOrigin.Begin);
                for (int j = firstRewriteIndex; j < entries.Count; j++)
                    entries[j].WriteHeader();
                // The end record is written after the headers.
                Context.Header.Write(true);
                if (location == EntryLocation.Central)
                {
                    // Only for Central are pending local header writes from the lowest changed
                    // index onward flushed along with the stream.
                    for (int k = Math.Min(firstDirtyIndex, firstRewriteIndex); k < entries.Count; k++)
                    {
                        if (entries[k].LocalHeader.HasPendingWrite)
                            entries[k].LocalHeader.FlushPending();
                    }
                    Archive.ArchiveStream.Flush();
                }
                // Setting both marks to Count clears them, so any later mark at a valid index
                // lowers them again.
                firstDirtyIndex = firstRewriteIndex = entries.Count;
            }
        }
    }
}
