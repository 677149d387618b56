/*
 * Loads and maintains a ZIP archive's central directory. The constructor reads existing records
 * into Items, checks their count against the header and checks the start of the stream. The other
 * methods add, remove and rename entries and push changes through Items.SaveChanges. changeState
 * links them: SetModified switches it to Backward and runs Items.RunOperation once, while removals
 * and renames that report a change set it to Both.
 */
using System.IO;

namespace AlsaVia.Compression
{
    internal class ZipCentralDirectory
	{
		public ZipCentralDirectory(ZipArchive archive, bool isNew)
		{
			this.Archive = archive;
			this.Items = new CentralDirectory(this);
			this.Header = new ArchiveHeader(this, isNew);
			if (this.Header.Boolean_0)
			{
				archive.method_0();
			}
			if (!isNew)
			{
				int num = 0;
				// Records are read from Header.Int64_4 while Position + 46 stays below Int64_5.
				// With Int64_4 = 1000 and Int64_5 = 1100, the read at 1000 goes ahead (1046 <
				// 1100), but one at 1060 stops the loop (1106 ≥ 1100).
				long directoryEnd = this.Header.Int64_5;
				this.Stream.Seek(this.Header.Int64_4, SeekOrigin.Begin);
				while (this.Stream.Position + 46L < this.Header.Int64_5)
				{
					uint signature = this.Stream.method_6();
					// A mismatched leading value ends the loop silently; the count check below
					// catches the shortfall.
					if (signature != 33639248U)
					{
						break;
					}
					this.Items.CreateItem(new ArchiveEntry(this, directoryEnd));
					num++;
				}
				// If the number of records read differs from Header.Int64_1, method_2 runs on the
				// header before a corrupted-archive error is thrown.
				if ((long)num != this.Header.Int64_1)
				{
					this.Header.method_2();
					throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Number of files within the ZIP archive doesn't correspond to the value specified in the ZIP archive header.", ArchiveProblemType.CorruptedArchive));
				}
			}
			// For a writable, existing archive, the stream start is checked only when there are no
			// records but Int64_4 is nonzero, or when the first item's Int64_2 is nonzero.
			if (!this.Archive.IsReadOnly && !isNew)
			{
				if (this.Header.Int64_1 == 0L)
				{
					if (this.Header.Int64_4 != 0L)
					{
						this.VerifyLocalHeaderSignature();
					}
				}
				else if (this.Items[0].Int64_2 != 0L)
				{
					this.VerifyLocalHeaderSignature();
				}
			}
			this.Items.Commit();
		}

		public ArchiveStream Stream
		{
			get
			{
				return this.Archive.Stream67_0;
			}
		}

		public MatchDirection ChangeState
		{
			get
			{
				return this.changeState;
			}
		}

		private void VerifyLocalHeaderSignature()
		{
			// An empty stream is left untouched. Otherwise the value at offset 0 is read, and
			// method_0 is called if it differs from the constant.
			if (this.Stream.Length == 0L)
			{
				return;
			}
			this.Stream.Seek(0L, SeekOrigin.Begin);
			if (67324752U != this.Stream.method_6())
			{
				this.Archive.method_0();
			}
		}

		public ArchiveEntry CreateItem(string path, EntryTimestamp timestamp)
		{
			return ArchiveEntry.smethod_0(this, path, timestamp);
		}

		public ZipItem AddItem(string path, EntryTimestamp timestamp, EntryLocation location)
		{
			ArchiveEntry pathTreeItem = ArchiveEntry.smethod_2(this, path, timestamp);
			ZipItem result = this.Items.CreateItem(pathTreeItem);
			this.Items.SaveChanges(location);
			return result;
		}

		public ArchiveEntry CreateEntry(string path, HeaderState headerState, EntryTimestamp timestamp, CompressionMethod compressionMethod, ItemCompressionKind compressionKind, ZipVersion version, FileAttributes attributes)
		{
			if (this.Archive.Boolean_1)
			{
				this.SetModified(ArchiveOperation.Add, EntryLocation.Unspecified);
			}
			return ArchiveEntry.smethod_3(this, path, headerState, compressionMethod, timestamp, compressionKind, version, attributes);
		}

		public void InsertItem(ArchiveEntry entry, EntryLocation location)
		{
			// Both Class3248_0 methods run before the entry joins Items, and Header.Int64_4 is
			// read only after SaveChanges.
			entry.Class3248_0.method_9();
			entry.Class3248_0.method_10();
			this.Items.CreateItem(entry);
			this.Items.SaveChanges(location);
			entry.method_1(this.Header.Int64_4);
		}

		public void RemoveItem(ArchiveEntry entry, EntryLocation location)
		{
			if (entry.Boolean_6)
			{
				throw new ZipException("Cannot perform operation. Item is already deleted.", ArchiveProblemType.InternalError);
			}
			if (entry.ArchiveItemType_0 == ArchiveItemType.Directory && ((ZipTree.DirectoryNode)entry.class3251_0).ChildCount > 0)
			{
				throw new ZipException(string.Format(Localization.CultureInfo_0, "Directory ('{0}') is not empty.", new object[]
				{
					entry.String_3
				}), ArchiveProblemType.CannotDeleteNotEmptyDirectory, entry.String_3, null);
			}
			// An entry with Boolean_4 set returns without any change or save, but only after the
			// deleted and non-empty checks have passed.
			if (entry.Boolean_4)
			{
				return;
			}
			ZipTree.DirectoryNode parent = entry.class3251_0.Parent;
			if (this.Items.RemoveItem(entry))
			{
				this.changeState = MatchDirection.Both;
			}
			// The parent was captured before removal. If it is now empty, is not the root and its
			// entry lacks Boolean_3, method_8 runs on that entry.
			if (parent.ChildCount == 0 && !parent.Item.IsRootDirectory && !parent.Item.Entry.Boolean_3)
			{
				parent.Item.Entry.method_8();
			}
			this.Items.SaveChanges(location);
		}

		public void RenameItem(ZipItem item, string newPath)
		{
			if (item.IsDeleted)
			{
				throw new ZipException("Cannot perform move or rename operation. Item is already deleted.", ArchiveProblemType.InternalError);
			}
			if (item.IsRootDirectory)
			{
				throw new ZipException("Cannot perform move or rename operation. Item is a root directory.", ArchiveProblemType.InternalError);
			}
			// Renaming onto the item's own path passes; only a different item at newPath fails.
			if (this.Items.FindItem(newPath) != null && this.Items.FindItem(newPath) != item)
			{
				throw new ZipException("Cannot move or rename an item because another item with the same new name already exists.", ArchiveProblemType.FileExists);
			}
			// The whole subtree is checked first, so a too-long descendant path throws before
			// anything changes.
			this.ValidatePathLength(item.Entry, item.Entry.String_2, newPath);
			ArchiveEntry entry = item.Entry;
			ZipTree.DirectoryNode parent = entry.class3251_0.Parent;
			this.Items.RemoveFromIndex(entry);
			if (this.UpdatePath(entry, entry.String_2, newPath))
			{
				this.changeState = MatchDirection.Both;
			}
			this.Items.AddToIndex(entry);
			if (parent.ChildCount == 0 && !parent.Item.Entry.Boolean_3)
			{
				parent.Item.Entry.method_8();
			}
			if (this.Archive.Boolean_1)
			{
				this.Items.SaveChanges(EntryLocation.Central);
			}
		}

		private void ValidatePathLength(ArchiveEntry entry, string oldPath, string newPath)
		{
			// Each path is newPath plus whatever follows oldPath in String_2. With oldPath "a/",
			// newPath "b/" and a child "a/x.txt", the checked path is "b/x.txt", and it must fit
			// in 65535 bytes of the entry's encoding.
			string text = newPath;
			if (entry.String_2.Length > oldPath.Length)
			{
				text += entry.String_2.Substring(oldPath.Length);
			}
			if (entry.Encoding_0.GetByteCount(text) > 65535)
			{
				throw StreamHelper.smethod_16("New path is too long ('{0}').", new object[]
				{
					text
				});
			}
			ZipTree.DirectoryNode directory;
			if ((directory = (entry.class3251_0 as ZipTree.DirectoryNode)) != null)
			{
				for (int i = 0; i < directory.ChildCount; i++)
				{
					this.ValidatePathLength(directory[i].Item.Entry, oldPath, newPath);
				}
			}
		}

		private bool UpdatePath(ArchiveEntry entry, string oldPath, string newPath)
		{
			bool result = false;
			// For entries with Boolean_3 set, UInt16_0 is saved before the rename and compared
			// with UInt16_1 afterwards. Any difference anywhere in the subtree makes the result
			// true.
			ushort num = entry.Boolean_3 ? entry.Class3248_0.UInt16_0 : (ushort)0;
			if (entry.String_2.Length == oldPath.Length)
			{
				entry.String_1 = newPath;
			}
			else
			{
				entry.String_1 = newPath + entry.String_2.Substring(oldPath.Length);
			}
			if (entry.Boolean_3 && num != entry.UInt16_1)
			{
				result = true;
			}
			ZipTree.DirectoryNode directory;
			if ((directory = (entry.class3251_0 as ZipTree.DirectoryNode)) != null)
			{
				for (int i = 0; i < directory.ChildCount; i++)
				{
					if (this.UpdatePath(directory[i].Item.Entry, oldPath, newPath))
					{
						result = true;
					}
				}
			}
			return result;
		}

		public void SetModified(ArchiveOperation operation, EntryLocation location)
		{
			// RunOperation runs only when changeState is not already Backward, while SaveChanges
			// runs on every call.
			if (this.changeState != MatchDirection.Backward)
			{
				this.changeState = MatchDirection.Backward;
				this.Items.RunOperation(operation);
			}
			this.Items.SaveChanges(location);
		}

		public void Save()
		{
			if (this.Archive.Boolean_1)
			{
				throw new ZipException("Cannot perform operation. ZIP archive should already be saved.", ArchiveProblemType.InternalError);
			}
			// Pending item changes are written to the central location. Otherwise the header is
			// rewritten only when its Boolean_2 is set.
			if (this.Items.IsChanged)
			{
				this.Items.SaveChanges(EntryLocation.Central);
				return;
			}
			if (this.Header.Boolean_2)
			{
				this.Header.method_3(true);
			}
		}

		public void Release()
		{
			this.Items = null;
			this.Header = null;
		}

		public readonly ZipArchive Archive;

		public ArchiveHeader Header;

		public CentralDirectory Items;

		private MatchDirection changeState;
	}
}
