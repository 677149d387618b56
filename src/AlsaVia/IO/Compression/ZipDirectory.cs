using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlsaVia.IO.Compression
{
	/// <summary>How soon a change reaches the central directory on disk.</summary>
	internal enum CommitMode
	{
		/// <summary>Kept until Save (delayed mode).</summary>
		Normal = 0,
		/// <summary>The central directory is written at once (immediate mode).</summary>
		Immediate = 1,
		/// <summary>Kept until the running batch ends.</summary>
		Deferred = 2,
	}

	/// <summary>Zip64Mode (same values) plus the decisions DoWorkAdd makes per item.</summary>
	internal enum Zip64Usage
	{
		Auto = 0,
		Never = 1,
		Always = 2,
		/// <summary>The item is too long for the standard fields.</summary>
		Required = 3,
		/// <summary>The length is unknown until the data is written: sizes go to a data descriptor.</summary>
		Deferred = 4,
	}

	internal enum ArchiveLayout
	{
		Compact = 0,
		/// <summary>Gaps (deleted items) or stale local headers (moved items) are in the file.</summary>
		NeedsShrink = 1,
	}

	/// <summary>The end of central directory record: comment and where the item data ends.</summary>
	internal class ZipEndRecord
	{
		private readonly ZipDirectory _dir;
		private string _comment;

		internal ZipEndRecord(ZipDirectory dir)
		{
			_dir = dir;
		}

		public string Comment
		{
			get { return _comment; }
			set
			{
				_comment = value;
				_dir.Entries.IsModified = true;
				_dir.Entries.IsCommitted = false;
				if (_dir.Archive.Unspanned)
					_dir.Commit();
			}
		}

		internal void SetComment(string value)
		{
			_comment = value;
		}

		/// <summary>
		/// The end of the archive as the file stands: past the end record once the directory is
		/// committed, else past the last item's data or the end record last written, whichever is later.
		/// </summary>
		public long ArchiveEnd
		{
			get { return _dir.Entries.IsCommitted ? _dir.CommittedEnd : Math.Max(_dir.CommittedEnd, _dir.NextHeaderOffset); }
		}
	}

	/// <summary>
	/// The items of an archive: the records of the central directory, with the root and the
	/// directories that only their items' paths imply as virtual records.
	/// </summary>
	internal class ZipEntries
	{
		private readonly ZipDirectory _dir;
		internal readonly List<ZipFileRecord> Records = new List<ZipFileRecord>();
		private readonly ZipFileRecord _root;

		internal ZipEntries(ZipDirectory dir)
		{
			_dir = dir;
			_root = ZipFileRecord.CreateVirtual(dir, "/");
		}

		public int Count { get { return Records.Count; } }

		public ZipFileRecord this[int index] { get { return Records[index]; } }

		public bool IsModified { get; internal set; }

		public bool IsCommitted { get; internal set; }

		internal ZipFileRecord FindRecord(string path)
		{
			string key = ArchivePath.Normalize(_dir.Archive.Options, path, false);
			if (key == "/")
				return _root;
			foreach (ZipFileRecord r in Records)
				if (r.Path == key)
					return r;
			// A directory that only the paths of its items name.
			string prefix = key + "/";
			foreach (ZipFileRecord r in Records)
				if (r.Path.StartsWith(prefix, StringComparison.Ordinal))
					return ZipFileRecord.CreateVirtual(_dir, key);
			return null;
		}

		public ZipItem Find(string path)
		{
			ZipFileRecord r = FindRecord(path);
			return r == null ? null : r.Item;
		}

		/// <summary>The items directly in the directory at path.</summary>
		public ZipItemCollection GetItems(string path)
		{
			string dir = ArchivePath.Normalize(_dir.Archive.Options, path, false);
			string prefix = dir == "/" ? "/" : dir + "/";
			ZipItemCollection items = new ZipItemCollection();
			List<string> seen = new List<string>();
			foreach (ZipFileRecord r in Records)
			{
				if (!r.Path.StartsWith(prefix, StringComparison.Ordinal) || r.Path.Length == prefix.Length)
					continue;
				int slash = r.Path.IndexOf('/', prefix.Length);
				string child = slash < 0 ? r.Path : r.Path.Substring(0, slash);
				if (seen.Contains(child))
					continue;
				seen.Add(child);
				items._Add(slash < 0 ? r.Item : FindRecord(child).Item);
			}
			return items;
		}

		/// <summary>Drops the items a failed operation left half written.</summary>
		public void Rollback()
		{
			Records.RemoveAll(r => r.State == ZipRecordState.New);
			_dir.NextHeaderOffset = _dir.DataEnd();
		}

		/// <summary>Writes the central directory again, so the file matches the items kept.</summary>
		public void Recover(CommitMode mode)
		{
			if (mode == CommitMode.Immediate)
				_dir.Commit();
		}
	}

	/// <summary>
	/// The central directory of a ZIP archive and the layout of the file: reads it when the archive
	/// opens, places new items' local headers and data, writes the central directory (with the Zip64
	/// records when needed) and rewrites the file without gaps (Shrink).
	/// </summary>
	internal class ZipDirectory : IDisposable
	{
		internal const uint LocalSignature = 0x04034B50;
		internal const uint CentralSignature = 0x02014B50;
		internal const uint EndSignature = 0x06054B50;
		internal const uint Zip64EndSignature = 0x06064B50;
		internal const uint Zip64LocatorSignature = 0x07064B50;

		private readonly ZipArchive _archive;
		private readonly ZipEntries _entries;
		private readonly ZipEndRecord _endRecord;
		private long _dataStart;

		/// <summary>Where the next item's local header (and the central directory) goes.</summary>
		internal long NextHeaderOffset;

		/// <summary>The end of the end record last written.</summary>
		internal long CommittedEnd;

		static ZipDirectory()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public ZipDirectory(ZipArchive archive, bool isEmpty)
		{
			_archive = archive;
			_entries = new ZipEntries(this);
			_endRecord = new ZipEndRecord(this);
			_entries.IsCommitted = true;
			if (!isEmpty)
				Read();
		}

		internal ZipArchive Archive { get { return _archive; } }

		internal Stream Stream { get { return _archive.BaseStream; } }

		public ZipEntries Entries { get { return _entries; } }

		public ZipEndRecord EndRecord { get { return _endRecord; } }

		public ArchiveLayout Layout { get; private set; }

		public void Dispose()
		{
		}

		internal long DataEnd()
		{
			long end = _dataStart;
			foreach (ZipFileRecord r in _entries.Records)
				end = Math.Max(end, r.DataEnd);
			return end;
		}

		#region Reading

		private static Exception Corrupted(string reason)
		{
			return new ZipException("Invalid or corrupted ZIP archive.", new ZipException(reason, ArchiveProblemType.CorruptedArchive));
		}

		private void Read()
		{
			Stream s = Stream;
			// The end record is in the last 22 bytes plus at most a 64 KB comment.
			int tail = (int)Math.Min(s.Length, 22 + 65535);
			byte[] buf = new byte[tail];
			s.Position = s.Length - tail;
			ReadFully(s, buf, tail);
			int eocd = -1;
			for (int i = tail - 22; i >= 0; i--)
			{
				if (BitConverter.ToUInt32(buf, i) == EndSignature && i + 22 + BitConverter.ToUInt16(buf, i + 20) <= tail)
				{
					eocd = i;
					break;
				}
			}
			if (eocd < 0)
				throw new ZipException("Invalid or corrupted ZIP archive.", ArchiveProblemType.CorruptedArchive);
			long eocdOffset = s.Length - tail + eocd;
			long count = BitConverter.ToUInt16(buf, eocd + 10);
			long cdSize = BitConverter.ToUInt32(buf, eocd + 12);
			long cdOffset = BitConverter.ToUInt32(buf, eocd + 16);
			int commentLength = BitConverter.ToUInt16(buf, eocd + 20);
			_endRecord.SetComment(commentLength == 0 ? null : ZipArchiveOptions.ASCII.GetString(buf, eocd + 22, commentLength));
			long cdEnd = eocdOffset;

			// Zip64: a locator just before the end record points at the Zip64 end record.
			if (eocdOffset >= 20)
			{
				byte[] loc = new byte[20];
				s.Position = eocdOffset - 20;
				ReadFully(s, loc, 20);
				if (BitConverter.ToUInt32(loc, 0) == Zip64LocatorSignature)
				{
					long z64 = BitConverter.ToInt64(loc, 8);
					byte[] rec = new byte[56];
					s.Position = z64;
					ReadFully(s, rec, 56);
					if (BitConverter.ToUInt32(rec, 0) != Zip64EndSignature)
						throw Corrupted("Zip64 end of central directory record not found.");
					count = BitConverter.ToInt64(rec, 32);
					cdSize = BitConverter.ToInt64(rec, 40);
					cdOffset = BitConverter.ToInt64(rec, 48);
					cdEnd = z64;
				}
			}

			// Data in front of the first item (e.g. a self-extractor) moves every offset.
			long shift = cdEnd - cdSize - cdOffset;
			if (shift < 0)
				throw Corrupted("Central directory offset is invalid.");

			byte[] cd = new byte[cdSize];
			s.Position = cdOffset + shift;
			ReadFully(s, cd, (int)cdSize);
			int p = 0;
			for (long n = 0; n < count; n++)
			{
				if (p + 46 > cd.Length || BitConverter.ToUInt32(cd, p) != CentralSignature)
					throw Corrupted("Central directory entry is invalid.");
				ZipFileRecord r = ZipFileRecord.ReadCentral(this, cd, ref p);
				r.HeaderOffset += shift;
				_entries.Records.Add(r);
			}

			_dataStart = shift;
			foreach (ZipFileRecord r in _entries.Records)
				_dataStart = Math.Min(_dataStart, r.HeaderOffset);
			NextHeaderOffset = cdOffset + shift;
			CommittedEnd = s.Length;
			// Non-zip data before the items or between the data and the directory cannot be kept
			// when the archive is written.
			foreach (ZipFileRecord r in _entries.Records)
				r.LoadDataEnd();
			if (shift != 0 || DataEnd() > NextHeaderOffset)
				_archive.CheckStreamState();
		}

		internal static void ReadFully(Stream s, byte[] buf, int count)
		{
			int read = 0;
			while (read < count)
			{
				int n = s.Read(buf, read, count - read);
				if (n <= 0)
					throw Corrupted("Unexpected end of the archive.");
				read += n;
			}
		}

		#endregion

		#region Changes

		private void Changed(CommitMode mode)
		{
			_entries.IsModified = true;
			_entries.IsCommitted = false;
			// Normal and deferred changes wait for Save (or the end of their batch).
			if (mode == CommitMode.Immediate)
				Commit();
		}

		private void CheckNew(string path)
		{
			if (_entries.FindRecord(path) != null && !_entries.FindRecord(path).IsVirtual)
				throw new ZipException(string.Format(ZipArchive.InvariantCulture, "File with the same name already exists within the ZIP archive ('{0}').", path), ArchiveProblemType.FileExists);
		}

		/// <summary>Where a new item goes: in delayed mode past the end record last written, so the last save stays readable.</summary>
		private long NewItemOffset()
		{
			if (_archive.SaveMode == ArchiveSaveMode.Delayed)
				NextHeaderOffset = Math.Max(NextHeaderOffset, CommittedEnd);
			return NextHeaderOffset;
		}

		public ZipItem AddDirectory(string path, ItemMetadata attr, CommitMode mode)
		{
			path = ArchivePath.Normalize(_archive.Options, path, false);
			CheckNew(path);
			ZipFileRecord r = ZipFileRecord.CreateNew(this, path, true, attr, CompressionMethod.NoCompression, 0, ZipVersion.Directory, FileAttributes.Directory, Zip64Usage.Never);
			r.HeaderOffset = NewItemOffset();
			_entries.Records.Add(r);
			r.PrepareDataAccess();
			r.SetCrcAndLengths(Zip64Usage.Never, 0, 0, 0);
			CommitFile(r, mode);
			return r.Item;
		}

		public ZipFileRecord AddFile(string path, Zip64Usage zip64, ItemMetadata attr, CompressionMethod method, ZipGeneralPurposeFlags flags, ZipVersion versionNeeded, FileAttributes attributes)
		{
			path = ArchivePath.Normalize(_archive.Options, path, false);
			CheckNew(path);
			ZipFileRecord r = ZipFileRecord.CreateNew(this, path, false, attr, method, flags, versionNeeded, attributes, zip64);
			r.HeaderOffset = NewItemOffset();
			_entries.Records.Add(r);
			// The item's data goes where the central directory stood (in delayed mode past its end record).
			_entries.IsModified = true;
			_entries.IsCommitted = false;
			return r;
		}

		/// <summary>Finishes an item whose data is written: its sizes go to the local header or a data descriptor.</summary>
		public void CommitFile(ZipFileRecord record, CommitMode mode)
		{
			Stream s = Stream;
			long end = record.DataStart + record.CompressedLength;
			if (record.HasDataDescriptor)
			{
				s.Position = end;
				byte[] dd = record.GetDataDescriptor();
				s.Write(dd, 0, dd.Length);
				end += dd.Length;
			}
			else
			{
				s.Position = record.HeaderOffset;
				byte[] header = record.GetLocalHeader();
				s.Write(header, 0, header.Length);
			}
			record.DataEnd = end;
			record.State = ZipRecordState.Committed;
			NextHeaderOffset = end;
			s.Position = end;
			Changed(mode);
		}

		public void Delete(ZipFileRecord record, CommitMode mode)
		{
			List<ZipFileRecord> gone = record.IsDirectory ? _entries.Records.FindAll(r => r.Path.StartsWith(record.Path + "/", StringComparison.Ordinal)) : new List<ZipFileRecord>();
			gone.Add(record);
			foreach (ZipFileRecord r in gone)
			{
				if (_entries.Records.Remove(r))
					r.IsDeleted = true;
			}
			Layout = ArchiveLayout.NeedsShrink;
			Changed(mode);
		}

		public void Move(ZipItem item, string toPath)
		{
			ZipFileRecord record = item.InternalItem;
			string from = record.Path;
			toPath = ArchivePath.Normalize(_archive.Options, toPath, false);
			if (toPath == from)
				return;
			if (_entries.FindRecord(toPath) != null)
				throw new ZipException(string.Format(ZipArchive.InvariantCulture, "Item with the same name already exists within the ZIP archive ('{0}').", toPath), ArchiveProblemType.FileExists);
			if (toPath.StartsWith(from + "/", StringComparison.Ordinal))
				throw new ZipException("Cannot move a directory into itself.", ArchiveProblemType.InvalidPath);
			foreach (ZipFileRecord r in _entries.Records)
			{
				if (r.Path == from)
					r.Path = toPath;
				else if (r.Path.StartsWith(from + "/", StringComparison.Ordinal))
					r.Path = toPath + r.Path.Substring(from.Length);
			}
			if (record.IsVirtual)
				record.Path = toPath;
			// The local headers still hold the old names: the file is rewritten.
			Layout = ArchiveLayout.NeedsShrink;
			_entries.IsModified = true;
			_entries.IsCommitted = false;
			if (_archive.Unspanned)
				Shrink(ArchiveOperation.Save, CommitMode.Immediate);
		}

		internal void MoveItem(ZipItem item, string toPath)
		{
			Move(item, toPath);
		}

		/// <summary>A record's time or comment changed: its local header is rewritten in place.</summary>
		internal void Update(ZipFileRecord record, bool immediate)
		{
			if (record.State == ZipRecordState.Committed && !record.IsVirtual)
			{
				byte[] header = record.GetLocalHeader();
				if (header.Length == record.DataStart - record.HeaderOffset)
				{
					Stream.Position = record.HeaderOffset;
					Stream.Write(header, 0, header.Length);
				}
				else
				{
					// A header that grew (e.g. a new extra field) no longer fits: the file is rewritten.
					Layout = ArchiveLayout.NeedsShrink;
				}
			}
			if (immediate && Layout == ArchiveLayout.NeedsShrink)
				Shrink(ArchiveOperation.Save, CommitMode.Immediate);
			else
				Changed(immediate ? CommitMode.Immediate : CommitMode.Deferred);
		}

		/// <summary>Writes the central directory and the end records after the item data.</summary>
		public void Commit()
		{
			Stream s = Stream;
			long cdOffset = NextHeaderOffset;
			s.Position = cdOffset;
			MemoryStream cd = new MemoryStream();
			foreach (ZipFileRecord r in _entries.Records)
			{
				byte[] h = r.GetCentralHeader();
				cd.Write(h, 0, h.Length);
			}
			long cdSize = cd.Length;
			long count = _entries.Records.Count;
			bool zip64 = count >= 0xFFFF || cdOffset >= 0xFFFFFFFF || cdSize >= 0xFFFFFFFF || _archive.Options.Zip64Mode == Zip64Mode.Always;
			BinaryWriter w = new BinaryWriter(cd);
			if (zip64)
			{
				long z64 = cdOffset + cdSize;
				w.Write(Zip64EndSignature);
				w.Write(44L);
				w.Write((ushort)45);
				w.Write((ushort)45);
				w.Write(0u);
				w.Write(0u);
				w.Write(count);
				w.Write(count);
				w.Write(cdSize);
				w.Write(cdOffset);
				w.Write(Zip64LocatorSignature);
				w.Write(0u);
				w.Write(z64);
				w.Write(1u);
			}
			byte[] comment = _endRecord.Comment == null ? new byte[0] : ZipArchiveOptions.ASCII.GetBytes(_endRecord.Comment);
			w.Write(EndSignature);
			w.Write((ushort)0);
			w.Write((ushort)0);
			w.Write((ushort)Math.Min(count, 0xFFFF));
			w.Write((ushort)Math.Min(count, 0xFFFF));
			w.Write((uint)Math.Min(cdSize, 0xFFFFFFFF));
			w.Write((uint)Math.Min(cdOffset, 0xFFFFFFFF));
			w.Write((ushort)comment.Length);
			w.Write(comment);
			w.Flush();
			cd.Position = 0;
			cd.CopyTo(s);
			CommittedEnd = s.Position;
			s.SetLength(s.Position);
			s.Flush();
			s.Position = cdOffset;
			_entries.IsCommitted = true;
		}

		/// <summary>
		/// Rewrites the items one after another from the start of the data (dropping the gaps of
		/// deleted items and giving moved items their new names), then commits.
		/// </summary>
		public void Shrink(ArchiveOperation operation, CommitMode mode)
		{
			if (Layout == ArchiveLayout.NeedsShrink)
			{
				Stream s = Stream;
				List<ZipFileRecord> records = new List<ZipFileRecord>(_entries.Records);
				records.Sort((a, b) => a.HeaderOffset.CompareTo(b.HeaderOffset));
				using (FileStream temp = new FileStream(System.IO.Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.None, 65536, FileOptions.DeleteOnClose))
				{
					long total = 0;
					foreach (ZipFileRecord r in records)
						total += r.CompressedLength;
					ZipShrinkProgressEventArgs e = new ZipShrinkProgressEventArgs(operation, records.Count, total);
					foreach (ZipFileRecord r in records)
					{
						r.PrepareDataAccess();
						StreamHelper.Copy(s, temp, r.CompressedLength);
						e.MarkCurrentItemComplete(r.CompressedLength);
						if (_archive.HasShrinkProgressHandler)
							_archive.OnShrinkProgress(e.Clone());
					}
					temp.Position = 0;
					long pos = _dataStart;
					foreach (ZipFileRecord r in records)
					{
						r.HeaderOffset = pos;
						s.Position = pos;
						byte[] header = r.GetLocalHeader();
						s.Write(header, 0, header.Length);
						r.DataStart = s.Position;
						StreamHelper.Copy(temp, s, r.CompressedLength);
						if (r.HasDataDescriptor)
						{
							byte[] dd = r.GetDataDescriptor();
							s.Write(dd, 0, dd.Length);
						}
						pos = s.Position;
						r.DataEnd = pos;
					}
					NextHeaderOffset = pos;
				}
				Layout = ArchiveLayout.Compact;
			}
			Commit();
		}

		#endregion
	}
}
