using System;
using System.IO;
using AlsaVia.Core;
using AlsaVia.IO.Compression.Internal;
using System.Collections.Generic;

namespace AlsaVia.IO.Compression.Internal
{
	/// <summary>
	/// Provides direct access to the archive structure.
	/// </summary>
	internal class ZipItemStructure : IMoveProgressListener<IO.Compression.ZipShrinkProgressEventArgs>
	{
		readonly ZipTypeStructure _types;
		readonly IO.Compression.ZipItemCollection _links = new IO.Compression.ZipItemCollection();
		readonly List<IZipHeader> _headers = new List<IZipHeader>();
		bool _wasInitialReadOnly = false;
		uint _sizeOfAllLocalHeaders;
		bool _isDirty = false, _isDirtyAfterInitialRead = false;
		int _index, _dirtyFrom;
		public readonly ZipItemsList Items;
		public readonly IO.Compression.ZipItem Root;
		#region Construction
		public ZipItemStructure(ZipItemsList items)
		{
			Items = items;
			Root = new IO.Compression.ZipItem(IZipHeader.CreateRootHeader(items));	//Create the empty root item
			_types = new ZipTypeStructure(this);
			// int.MaxValue means nothing is marked yet; InitialRead clamps _dirtyFrom to the
			// header count.
			_index = _dirtyFrom = int.MaxValue;
		}
		#endregion //Construction
		#region Methods
		public IO.Compression.ArchiveOperationResult Clear()
		{
			IO.Compression.ArchiveOperationResult ret = new IO.Compression.ArchiveOperationResult();
			for (int num = 0; num < _headers.Count; ++num)
			{
				if (this[num].KnownType != IO.Compression.ArchiveItemType.Directory)
				{
					ret.FilesAffected++;
					ret.FilesCompressedLength += this[num].CachedCompressedLength;
					ret.FilesUncompressedLength += this[num].CachedUncompressedSize;
				}
			}
			Items.InitialLocation.UpdateEocd(-Items.InitialLocation.ItemsCount);
			Items.InitialLocation.CentralDirectoryOffset = 0;
			Items.InitialLocation.CentralDirectorySize = 0;
			_headers.Clear();
			_links.Clear();
			_types.Clear();
			_dirtyFrom = 0;
			IsDirty = true;
			return ret;
		}
		#endregion //Methods
		#region Read
		/// <summary>
		/// Completes the structure after all the headers were read. Updates metadata if necessary.
		/// </summary>
		public void InitialRead()
		{
			if (_wasInitialReadOnly)
				throw new IO.Compression.ZipException("Cannot perform operation. Initial read was already performed.", IO.Compression.ArchiveProblemType.InternalError);

			_wasInitialReadOnly = true;

			if (_dirtyFrom > _headers.Count)
				_dirtyFrom = _headers.Count;

			int count = _headers.Count - 1;

			for (int i = 0; i < count; i++)
			{
				// Each entry's extent is bounded by the offset of the next entry, and the last one
				// by the start of the central directory.
				this[i].SetNonVirtualUncompressedSize(Items.InitialLocation.BaseOffset + this[i + 1].Offset);
			}
			if (count >= 0)
				this[count].SetNonVirtualUncompressedSize(Items.InitialLocation.StartOfCentralDirectoryLocation);

			if (!Archive.IsReadOnly)
			{
				long _extra = 0;
				if (count >= 0)
					_extra = this[count].InternalStructure.EndOffset;
				// A stored central directory offset that differs from the end of the last entry,
				// or a wrong item count, forces a full rewrite from index 0.
				if (Items.InitialLocation.CentralDirectoryOffset != _extra || Items.InitialLocation.ItemsCount != _headers.Count)
				{
					//The metadata is not up to date, since start of the central directory has moved or number of items is wrong
					Items.InitialLocation.CentralDirectoryOffset = _extra;
					Items.InitialLocation.CentralDirectorySize = _sizeOfAllLocalHeaders;
					Items.InitialLocation.UpdateEocd(_headers.Count - Items.InitialLocation.ItemsCount);
					MarkToUpdate(0);
				}
				else if (Items.InitialLocation.CentralDirectorySize != _sizeOfAllLocalHeaders)
				{
					Items.InitialLocation.CentralDirectorySize = _sizeOfAllLocalHeaders;
					MarkToUpdate(_headers.Count);
				}
			}

			//Make it virtual links
			AlsaVia.IO.Compression.ZipItem link;
			for (int i = 0; i < _links.Count; ++i)
			{
				link = _links[i];
				if (link.IsLink)
					link.Header.MakeLink(link);
			}
			// Taken after the setter calls above, because setting IsDirty clears this flag.
			_isDirtyAfterInitialRead = _isDirty;
		}

		public IO.Compression.ZipItem AssertItem(IZipHeader item)
		{
			IO.Compression.ZipItem ret = _types.AssertItem(item);
			if (ret != null)
			{
				_links.AssertItem(ret);
				if (ret.Header.IsTypeImplied)
					MakeTypeVirtual(ret.Header);
			}
			return ret;
		}

		public void MakeTypeVirtual(IZipHeader item)
		{
			if (!item.IsTypeImplied)
				throw new IO.Compression.ZipException("Cannot perform operation. Item is virtual.", IO.Compression.ArchiveProblemType.InternalError);

			// After the initial read the item is new, so the end record, central directory offset
			// and size must grow at once. During reading only the header sizes are summed, and
			// InitialRead checks them.
			if (_wasInitialReadOnly)
			{
				Items.InitialLocation.CentralDirectoryOffset += item.InternalStructure.LocalEntryLength;
				Items.InitialLocation.CentralDirectorySize += item.HeaderLength;
				Items.InitialLocation.UpdateEocd(1);
				MarkToUpdate(0);
			}
			else
			{
				_sizeOfAllLocalHeaders += item.HeaderLength;
			}

			// Headers are kept sorted by offset. Appending is the common case because entries are
			// usually read in file order; the binary search below relies on this ordering.
			if (_headers.Count == 0 || item.Offset > this[_headers.Count - 1].Offset)
			{
				//This file is positioned after all the others. All the files should usually be positioned this way.
				_headers.Add(item);
				return;
			}

			//Have to add at position
			int offIndex = _headers.BinarySearch(item);
			// A non-negative result means another header has the same offset, i.e. two central
			// entries point at one local header.
			if (offIndex >= 0)
				throw new IO.Compression.ZipException("Invalid or corrupted ZIP archive.", new IO.Compression.ZipException("There are two central directory headers referring to the same local header.", IO.Compression.ArchiveProblemType.CorruptedArchive));

			//There is no file that is having the same offset. We are fine
			offIndex = ~offIndex; //offIndex is index where this file should be put
			_headers.Insert(offIndex, item);
			if (!_wasInitialReadOnly)
				MarkToUpdate(offIndex);
		}

		/// <summary>
		/// Allows the update of metadata written.
		/// </summary>
		/// <param name="index">The index of ZIP file.</param>
		void MarkChanged(int index)
		{
			if (index < _index)
				_index = index;

			IsDirty = true;
		}

		/// <summary>
		/// Allows the update of the entire structure written.
		/// </summary>
		/// <param name="index">The index.</param>
		void MarkToUpdate(int index)
		{
			if (index < _dirtyFrom)
				_dirtyFrom = index;

			IsDirty = true;
		}

		public void MarkDirty()
		{
			MarkToUpdate(0);
		}

		public void ItemContentChanged(IZipHeader item, bool typeChangedGrow, uint oldLength)
		{
			if (!item.IsTypeImplied)
				throw new IO.Compression.ZipException("Cannot perform operation. Cannot change virtual header.", IO.Compression.ArchiveProblemType.InternalError);

			// A header length change moves every following header, so the directory size is
			// adjusted and a full rewrite from this item is scheduled.
			if (typeChangedGrow)
			{
				Items.InitialLocation.CentralDirectorySize = Items.InitialLocation.CentralDirectorySize + item.HeaderLength - oldLength;
				MarkToUpdate(_headers.BinarySearch(item));
			}
			else
				MarkChanged(_headers.BinarySearch(item));
		}

		public bool KillItem(IZipHeader item)
		{
			if (item.IsRootHeader)
				throw new IO.Compression.ZipException("Cannot delete root directory.", IO.Compression.ArchiveProblemType.InternalError);
			if (item.IsDeleted)
				throw new IO.Compression.ZipException("Cannot perform operation. Item is already deleted.", IO.Compression.ArchiveProblemType.InternalError);
			// A directory can be removed only once it has no child directories.
			if (item.KnownType == IO.Compression.ArchiveItemType.Directory && ((ZipTypeStructure.DirectoryNode)item.Parent).DirectoryChildrenCount > 0)
				throw new IO.Compression.ZipException(string.Format(ZipArchive.FormatProvider, @"Directory ('{0}') is not empty.", item.FileName), IO.Compression.ArchiveProblemType.InternalError);

			_types.RemoveItem(item);

			bool ret = false;	//Return value
			if (item.IsTypeImplied)
			{	//Only virtual items are having the locations in the structure itself and are contributing to archives metadata
				Items.InitialLocation.CentralDirectorySize -= item.HeaderLength;
				Items.InitialLocation.UpdateEocd(-1);

				int index = _headers.BinarySearch(item);
				_headers.RemoveAt(index);

				// Removing the last header leaves only the directory offset to change; any other
				// removal shifts later headers, and only then true is returned.
				if (index == _headers.Count)
				{	//The last item was removed, so the central directory starts right after the new last item.
					if (_headers.Count == 0)
						Items.InitialLocation.CentralDirectoryOffset = 0;
					else
						Items.InitialLocation.CentralDirectoryOffset = this[index - 1].InternalStructure.EndOffset;

					MarkToUpdate(0);
				}
				else
				{
					ret = true;
					MarkToUpdate(index);
				}
			}

			_links.KillItem(item.Parent.Item);

			item.Kill();

			return ret;
		}

		public IO.Compression.ZipItemCollection FindLinkedItems(string originalFullPath)
		{
			return _types.FindLinkedItems(originalFullPath);
		}

		public IO.Compression.ZipItem FindLinkSource(string fullPath)
		{
			return _types.FindLinkSource(fullPath);
		}
		
		public void RemoveItem(IZipHeader item)
		{
			_types.RemoveItem(item);
		}

		public void AddItem(IZipHeader item)
		{
			_types.AddItem(item);
		}

		/// <summary>
		/// Walks the headers in order to compute where each should sit, packed back to back. For
		/// example, lengths 100, 50 and 30 give positions 0, 100 and 150, and a directory offset of
		/// 180.
		/// </summary>
		IO.Compression.ZipShrinkProgressEventArgs CreateProgress(IO.Compression.ArchiveOperation operation)
		{
			int aCount = 0;
			long aVirtualSize = 0, aArchivePosition = 0;
			for (int num = 0; num < _headers.Count; ++num)
			{
				if (this[num].AssertLocation(aArchivePosition))	//Updates header location if it is dismatched
					MarkToUpdate(num);
				
				if (this[num].AssertDirectoryLength())	//Updates header directory length if it is dismatched
					MarkChanged(num);

				if (this[num].InternalStructure.RequiresMove)
				{
					aCount++;
					aVirtualSize += this[num].InternalStructure.Length;
				}
				aArchivePosition += this[num].InternalStructure.Length;
			}
			if (Items.InitialLocation.CentralDirectoryOffset != aArchivePosition)
			{
				Items.InitialLocation.CentralDirectoryOffset = aArchivePosition;
				MarkToUpdate(0);
			}
			return new IO.Compression.ZipShrinkProgressEventArgs(operation, aCount, aVirtualSize);
		}

		/// <summary>
		/// Alternates forward and backward passes until every entry that needs a move is done,
		/// because an entry can be moved only once its neighbours no longer overlap its source or
		/// target.
		/// </summary>
		public void InitialShrink(IO.Compression.ArchiveOperation operation)
		{
			IO.Compression.ZipShrinkProgressEventArgs aProgress = CreateProgress(operation);
			while (aProgress.ItemsTotal > aProgress.ItemsProcessed)
			{
				for (int i = 0; i < this.Count; ++i)
				{	//Forward call
					// Returns as soon as the last pending move finishes, without finishing the
					// pass.
					if (MakeShrink(i, aProgress) && aProgress.ItemsTotal == aProgress.ItemsProcessed)
						return;
				}
				for (int i = this.Count - 1; i >= 0; i--)
				{	//Backward call
					if (MakeShrink(i, aProgress) && aProgress.ItemsTotal == aProgress.ItemsProcessed)
						return;
				}
			}
		}

		bool MakeShrink(int i, IO.Compression.ZipShrinkProgressEventArgs progress)
		{
			IZipHeader item = this[i];
			if (!item.InternalStructure.RequiresMove || !IsLocationContinuous(i))
				return false;

			progress.SetCurrentItemLength(item.InternalStructure.Length);

			Archive.FileStream.MoveFromTo(this, progress, item.InternalStructure.SourceOffset, item.InternalStructure.TargetOffset, item.InternalStructure.MoveLength);
			// The recorded offsets are updated only after the bytes are moved.
			item.InternalStructure.Copy(item.InternalStructure.StartOffset, item.InternalStructure.TargetOffset);

			progress.SetNewProcessedTotal(item.InternalStructure.MovedLength);

			if (Archive.WasProgressNoted)
				Archive.DispatchProgress<IO.Compression.ZipShrinkProgressEventArgs>(Archive.OnShrinkProgress, progress.CreateCopy());

			return true;
		}

		void IMoveProgressListener<IO.Compression.ZipShrinkProgressEventArgs>.OnMoveProgress(IO.Compression.ZipShrinkProgressEventArgs progress, long bytesMoved)
		{
			if (progress.AddProcessed(bytesMoved, Archive.WasProgressNoted))
				Archive.DispatchProgress<IO.Compression.ZipShrinkProgressEventArgs>(Archive.OnShrinkProgress, progress.CreateCopy());
		}

		/// <summary>
		/// Determines whether the item at the specified index does not overlap its neighbours, so that it can be moved.
		/// </summary>
		/// <param name="i">The index of the item.</param>
		bool IsLocationContinuous(int i)
		{
			// The previous entry's current data must end before this entry's target starts, and this
			// entry's target must end before the next entry's current data starts; otherwise the move
			// would overwrite data still needed.
			if (i > 0 && this[i - 1].InternalStructure.EndOffset > this[i].InternalStructure.TargetStartOffset)
				return false;
			if (i + 1 < _headers.Count && this[i].InternalStructure.TargetEndOffset > this[i + 1].InternalStructure.StartOffset)
				return false;
			return true;
		}
		#endregion //Read
		#region Write
		/// <summary>
		/// This method writes a metadata so that archive (file) is well formatted.
		/// </summary>
		public void WriteMetadata(ZipUpdateOptions options)
		{
			if (!_wasInitialReadOnly)
				throw new IO.Compression.ZipException("Cannot perform operation. ZIP archive was not read completely.", IO.Compression.ArchiveProblemType.InternalError);

			// Clears the dirty flag before writing; with options of None nothing is written and
			// the flag stays set.
			if (IsDirty && options != ZipUpdateOptions.None)
				IsDirty = false;
			else
				return;

			// Refreshes only the headers in [_index, _dirtyFrom) that changed in place; from
			// _dirtyFrom onward the headers are rewritten in full below, so they are skipped here.
			for (int i = _index; i < _dirtyFrom; i++)
			{
				if (this[i].IsDirty)
					this[i].ReferTo();
			}

			// When everything is dirty, writing starts at the start of the central directory;
			// otherwise it starts right after the last header that stays unchanged.
			if (_dirtyFrom == 0)
				Archive.FileStream.Seek(Items.InitialLocation.StartOfCentralDirectoryLocation, SeekOrigin.Begin);
			else
				Archive.FileStream.Seek(this[_dirtyFrom - 1].HeaderOffset + this[_dirtyFrom - 1].HeaderLength, SeekOrigin.Begin);

			for (int i = _dirtyFrom; i < _headers.Count; ++i)
				this[i].Copy();

			Items.InitialLocation.Copy(true);
			if (options == ZipUpdateOptions.UpdateMetadataAndFilenames)
			{
				// Local headers are refreshed starting from the earlier of the two markers.
				for (int i = Math.Min(_index, _dirtyFrom); i < _headers.Count; ++i)
					if (this[i].InternalStructure.IsDirty)
						this[i].InternalStructure.ReferTo();

				Archive.FileStream.Flush();
			}
			// Resetting both markers to Count means nothing is pending; any later MarkChanged or
			// MarkToUpdate with a lower index pulls them back down.
			_index = _dirtyFrom = _headers.Count;	//It should be dirty to Count, since the most header pointing is to the end of archive
		}
		#endregion //Write
		#region Properties
		public IO.Compression.ZipArchive Archive
		{
			get { return Items.Archive; }
		}

		public IZipHeader this[int index]
		{
			get { return _headers[index]; }
		}

		public int Count
		{
			get { return _headers.Count; }
		}

		public bool IsDirty
		{
			get { return _isDirty; }
			// Any change made through this setter invalidates the flag recorded by InitialRead.
			private set
			{
				_isDirty = value;
				_isDirtyAfterInitialRead = false;
			}
		}

		public bool IsDirtyAfterInitialRead
		{
			get { return _isDirtyAfterInitialRead; }
		}
		#endregion
	}
}
