using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlsaVia.IO.Compression
{
	internal enum ZipRecordState
	{
		/// <summary>Added, its data not yet finished.</summary>
		New = 0,
		/// <summary>Its local header and data are in the file.</summary>
		Committed = 1,
	}

	/// <summary>The WinZip AES extra field (0x9901).</summary>
	internal class AesExtraField
	{
		public int VendorVersion;
		public int Strength;
		public CompressionMethod Method;
	}

	internal class ZipExtraFields
	{
		public AesExtraField Aes;
	}

	/// <summary>
	/// One item of the central directory: its header fields and extra fields, where its local
	/// header and data are, and the reading and writing of its headers.
	/// </summary>
	internal class ZipFileRecord
	{
		private const ushort Zip64Id = 0x0001, NtfsId = 0x000A, AesId = 0x9901;
		private const int UnixHost = 3;

		private ZipDirectory _dir;
		private ZipItem _item;
		private string _path;
		private bool _isDirectory;
		private bool _zip64Local;
		private ushort _versionMadeBy;
		private ushort _method;
		private uint _crc;
		private long _compressedLength, _length;
		private byte[] _otherExtra = new byte[0];

		internal ZipRecordState State;
		internal bool IsVirtual;
		internal long HeaderOffset, DataStart, DataEnd;

		public ZipGeneralPurposeFlags Flags;
		public ZipVersion VersionNeeded;
		public uint ExternalAttributes;
		public uint DosLastWriteTime;
		public DateTime? LastAccessTime { get; set; }
		public DateTime? CreationTime { get; set; }
		public string Comment { get; set; }
		public bool IsDeleted { get; internal set; }
		public readonly ZipExtraFields ExtraFields = new ZipExtraFields();

		private ZipFileRecord(ZipDirectory dir)
		{
			_dir = dir;
		}

		internal static ZipFileRecord CreateVirtual(ZipDirectory dir, string path)
		{
			ZipFileRecord r = new ZipFileRecord(dir);
			r._path = path;
			r._isDirectory = true;
			r.IsVirtual = true;
			r.State = ZipRecordState.Committed;
			r.DosLastWriteTime = ToDos(DateTime.Now);
			return r;
		}

		internal static ZipFileRecord CreateNew(ZipDirectory dir, string path, bool isDirectory, ItemMetadata attr, CompressionMethod method,
			ZipGeneralPurposeFlags flags, ZipVersion versionNeeded, FileAttributes attributes, Zip64Usage zip64)
		{
			ZipFileRecord r = new ZipFileRecord(dir);
			r._path = path;
			r._isDirectory = isDirectory;
			r._method = (ushort)method;
			r.Flags = flags;
			r.VersionNeeded = versionNeeded;
			r.ExternalAttributes = (uint)attributes & 0xFFFF;
			r.DosLastWriteTime = ToDos(attr.LastWriteTime ?? DateTime.Now);
			r.LastAccessTime = attr.LastAccessTime;
			r.CreationTime = attr.CreationTime;
			r._zip64Local = zip64 == Zip64Usage.Always || zip64 == Zip64Usage.Required;
			if (zip64 == Zip64Usage.Deferred)
				r.Flags |= ZipGeneralPurposeFlags.DataDescriptor;
			if (r._zip64Local && r.VersionNeeded < ZipVersion.Zip64)
				r.VersionNeeded = ZipVersion.Zip64;
			return r;
		}

		#region Properties

		internal ZipDirectory Context { get { return _dir; } }

		public ZipItem Item
		{
			get
			{
				if (_item == null)
					_item = new ZipItem(this);
				return _item;
			}
		}

		public string Path
		{
			get { return _path; }
			internal set { _path = value; }
		}

		public string RawPath { get { return _path; } }

		internal string InternalPath { get { return _path; } }

		public string Name { get { return _path.Substring(_path.LastIndexOf('/') + 1); } }

		public bool IsRootDirectory { get { return _path == "/"; } }

		public bool IsDirectory { get { return _isDirectory; } }

		public bool IsFile { get { return ItemType == ArchiveItemType.File; } }

		private int? UnixMode
		{
			get { return (_versionMadeBy >> 8) == UnixHost && (ExternalAttributes >> 16) != 0 ? (int?)(ExternalAttributes >> 16) : null; }
		}

		public ArchiveItemType ItemType
		{
			get
			{
				if (_isDirectory)
					return ArchiveItemType.Directory;
				if (UnixMode != null && (UnixMode.Value & 0xF000) == 0xA000)
					return ArchiveItemType.Link;
				return ArchiveItemType.File;
			}
		}

		public int? UnixPermissions { get { return UnixMode == null ? null : (int?)(UnixMode.Value & 0xFFF); } }

		public long? UnixOwnerId { get { return null; } }

		public long? UnixGroupId { get { return null; } }

		public string LinkTarget
		{
			get { return ItemType == ArchiveItemType.Link ? _dir.Archive.GetDestinationLinkTarget(Item) : null; }
		}

		public FileAttributes FileAttributes
		{
			get
			{
				FileAttributes a = (FileAttributes)(ExternalAttributes & 0xFFFF);
				return a == 0 ? FileAttributes.Normal : a;
			}
		}

		public bool IsEncrypted { get { return (Flags & ZipGeneralPurposeFlags.Encrypted) != 0; } }

		public EncryptionAlgorithm EncryptionAlgorithm
		{
			get
			{
				if (!IsEncrypted)
					return EncryptionAlgorithm.None;
				if (_method == 99 && ExtraFields.Aes != null)
				{
					switch (ExtraFields.Aes.Strength)
					{
						case 1: return EncryptionAlgorithm.Aes128;
						case 2: return EncryptionAlgorithm.Aes192;
						case 3: return EncryptionAlgorithm.Aes256;
					}
					return EncryptionAlgorithm.Unknown;
				}
				if ((Flags & ZipGeneralPurposeFlags.StrongEncryption) != 0)
					return EncryptionAlgorithm.Unknown;
				return EncryptionAlgorithm.Zip20;
			}
		}

		/// <summary>The method of the data; for AES items the one in the AES extra field.</summary>
		public CompressionMethod CompressionMethod
		{
			get { return _method == 99 && ExtraFields.Aes != null ? ExtraFields.Aes.Method : (CompressionMethod)_method; }
		}

		public uint Crc32 { get { return _crc; } }

		public long Length { get { return _length; } }

		public long CompressedLength { get { return _compressedLength; } }

		public Encoding TextEncoding
		{
			get { return (Flags & ZipGeneralPurposeFlags.Utf8Encoding) != 0 ? Encoding.UTF8 : ZipArchiveOptions.ASCII; }
		}

		public DateTime? LastWriteTime
		{
			get { return FromDos(DosLastWriteTime); }
			set { DosLastWriteTime = ToDos(value ?? DateTime.MinValue); }
		}

		internal bool HasDataDescriptor { get { return (Flags & ZipGeneralPurposeFlags.DataDescriptor) != 0; } }

		public bool CanExtract(bool saveLinkToDestination)
		{
			if (_isDirectory)
				return true;
			if (IsEncrypted && !ZipArchive.IsSupportedEncryption(EncryptionAlgorithm))
				return false;
			// Deflate64 has no codec here (System.IO.Compression keeps its own private).
			CompressionMethod method = CompressionMethod;
			return method == CompressionMethod.NoCompression || method == CompressionMethod.Deflate;
		}

		#endregion

		#region Writing

		public void SetEncryptionInfo(EncryptionAlgorithm algorithm, int vendorVersion, CompressionMethod method, CompressionMethod writtenMethod)
		{
			Flags |= ZipGeneralPurposeFlags.Encrypted;
			_method = (ushort)writtenMethod;
			if (ZipArchive.IsAesAlgorithm(algorithm))
			{
				ExtraFields.Aes = new AesExtraField { VendorVersion = vendorVersion, Strength = algorithm - EncryptionAlgorithm.Aes128 + 1, Method = method };
				VersionNeeded = (ZipVersion)Math.Max((int)VersionNeeded, 51);
			}
			else
			{
				// The check byte comes from the time (written before the CRC is known), so the
				// sizes and CRC follow the data in a data descriptor.
				Flags |= ZipGeneralPurposeFlags.DataDescriptor;
			}
		}

		public void SetCrcAndLengths(Zip64Usage zip64, uint crc, long compressedLength, long length)
		{
			if (!_zip64Local && !HasDataDescriptor && (compressedLength >= 0xFFFFFFFF || length >= 0xFFFFFFFF))
				throw new ZipException("Unable to add file without the Zip64 extension (file is too long).", ArchiveProblemType.OperationFailure);
			_crc = crc;
			_compressedLength = compressedLength;
			_length = length;
		}

		/// <summary>
		/// Positions the archive stream at the item's data: a new item gets its local header
		/// written first, an existing one has its local header read.
		/// </summary>
		public void PrepareDataAccess()
		{
			Stream s = _dir.Stream;
			s.Position = HeaderOffset;
			if (State == ZipRecordState.New)
			{
				byte[] header = GetLocalHeader();
				s.Write(header, 0, header.Length);
				DataStart = s.Position;
				return;
			}
			byte[] buf = new byte[30];
			ZipDirectory.ReadFully(s, buf, 30);
			if (BitConverter.ToUInt32(buf, 0) != ZipDirectory.LocalSignature)
				throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Local header not found.", ArchiveProblemType.CorruptedArchive, _path, null));
			DataStart = HeaderOffset + 30 + BitConverter.ToUInt16(buf, 26) + BitConverter.ToUInt16(buf, 28);
			s.Position = DataStart;
		}

		/// <summary>Finds where an existing item's data (and its data descriptor) ends.</summary>
		internal void LoadDataEnd()
		{
			State = ZipRecordState.Committed;
			PrepareDataAccess();
			DataEnd = DataStart + _compressedLength;
			if (HasDataDescriptor)
			{
				Stream s = _dir.Stream;
				byte[] sig = new byte[4];
				s.Position = DataEnd;
				bool signed = s.Read(sig, 0, 4) == 4 && BitConverter.ToUInt32(sig, 0) == 0x08074B50;
				DataEnd += (signed ? 4 : 0) + (_zip64Local ? 20 : 12);
			}
		}

		private byte[] NameBytes()
		{
			string name = _path.Substring(1) + (_isDirectory ? "/" : "");
			foreach (char c in name)
			{
				if (c > 127)
				{
					Flags |= ZipGeneralPurposeFlags.Utf8Encoding;
					break;
				}
			}
			return TextEncoding.GetBytes(name);
		}

		private byte[] Extra(bool central, bool sizes, bool offset)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			if (central ? (sizes || offset) : _zip64Local)
			{
				bool zipped = HasDataDescriptor && !central;
				w.Write(Zip64Id);
				w.Write((ushort)(central ? (sizes ? 16 : 0) + (offset ? 8 : 0) : 16));
				if (!central || sizes)
				{
					w.Write(zipped ? 0L : _length);
					w.Write(zipped ? 0L : _compressedLength);
				}
				if (central && offset)
					w.Write(HeaderOffset);
			}
			if (LastAccessTime != null || CreationTime != null)
			{
				w.Write(NtfsId);
				w.Write((ushort)32);
				w.Write(0u);
				w.Write((ushort)1);
				w.Write((ushort)24);
				w.Write(LastWriteTime == null ? 0L : LastWriteTime.Value.ToFileTimeUtc());
				w.Write(LastAccessTime == null ? 0L : LastAccessTime.Value.ToFileTimeUtc());
				w.Write(CreationTime == null ? 0L : CreationTime.Value.ToFileTimeUtc());
			}
			if (ExtraFields.Aes != null)
			{
				w.Write(AesId);
				w.Write((ushort)7);
				w.Write((ushort)ExtraFields.Aes.VendorVersion);
				w.Write((byte)'A');
				w.Write((byte)'E');
				w.Write((byte)ExtraFields.Aes.Strength);
				w.Write((ushort)ExtraFields.Aes.Method);
			}
			w.Write(_otherExtra);
			w.Flush();
			return ms.ToArray();
		}

		internal byte[] GetLocalHeader()
		{
			byte[] name = NameBytes();
			byte[] extra = Extra(false, false, false);
			bool zipped = HasDataDescriptor;
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(ZipDirectory.LocalSignature);
			w.Write((ushort)VersionNeeded);
			w.Write((ushort)Flags);
			w.Write(_method);
			w.Write(DosLastWriteTime);
			w.Write(zipped ? 0u : _crc);
			w.Write(_zip64Local ? 0xFFFFFFFF : zipped ? 0u : (uint)_compressedLength);
			w.Write(_zip64Local ? 0xFFFFFFFF : zipped ? 0u : (uint)_length);
			w.Write((ushort)name.Length);
			w.Write((ushort)extra.Length);
			w.Write(name);
			w.Write(extra);
			w.Flush();
			return ms.ToArray();
		}

		internal byte[] GetDataDescriptor()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(0x08074B50u);
			w.Write(_crc);
			if (_zip64Local || _compressedLength >= 0xFFFFFFFF || _length >= 0xFFFFFFFF)
			{
				w.Write(_compressedLength);
				w.Write(_length);
			}
			else
			{
				w.Write((uint)_compressedLength);
				w.Write((uint)_length);
			}
			w.Flush();
			return ms.ToArray();
		}

		internal byte[] GetCentralHeader()
		{
			bool always = _dir.Archive.Options.Zip64Mode == Zip64Mode.Always;
			bool sizes = always || _compressedLength >= 0xFFFFFFFF || _length >= 0xFFFFFFFF;
			bool offset = always || HeaderOffset >= 0xFFFFFFFF;
			byte[] name = NameBytes();
			byte[] extra = Extra(true, sizes, offset);
			byte[] comment = Comment == null ? new byte[0] : TextEncoding.GetBytes(Comment);
			ushort needed = (ushort)((sizes || offset) ? Math.Max((int)VersionNeeded, 45) : (int)VersionNeeded);
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(ZipDirectory.CentralSignature);
			w.Write(_versionMadeBy == 0 ? (ushort)Math.Max(needed, (ushort)20) : _versionMadeBy);
			w.Write(needed);
			w.Write((ushort)Flags);
			w.Write(_method);
			w.Write(DosLastWriteTime);
			w.Write(_crc);
			w.Write(sizes ? 0xFFFFFFFF : (uint)_compressedLength);
			w.Write(sizes ? 0xFFFFFFFF : (uint)_length);
			w.Write((ushort)name.Length);
			w.Write((ushort)extra.Length);
			w.Write((ushort)comment.Length);
			w.Write((ushort)0);
			w.Write((ushort)0);
			w.Write(ExternalAttributes);
			w.Write(offset ? 0xFFFFFFFF : (uint)HeaderOffset);
			w.Write(name);
			w.Write(extra);
			w.Write(comment);
			w.Flush();
			return ms.ToArray();
		}

		#endregion

		#region Reading

		internal static ZipFileRecord ReadCentral(ZipDirectory dir, byte[] b, ref int p)
		{
			ZipFileRecord r = new ZipFileRecord(dir);
			r._versionMadeBy = BitConverter.ToUInt16(b, p + 4);
			r.VersionNeeded = (ZipVersion)BitConverter.ToUInt16(b, p + 6);
			r.Flags = (ZipGeneralPurposeFlags)BitConverter.ToUInt16(b, p + 8);
			r._method = BitConverter.ToUInt16(b, p + 10);
			r.DosLastWriteTime = BitConverter.ToUInt32(b, p + 12);
			r._crc = BitConverter.ToUInt32(b, p + 16);
			r._compressedLength = BitConverter.ToUInt32(b, p + 20);
			r._length = BitConverter.ToUInt32(b, p + 24);
			int nameLength = BitConverter.ToUInt16(b, p + 28);
			int extraLength = BitConverter.ToUInt16(b, p + 30);
			int commentLength = BitConverter.ToUInt16(b, p + 32);
			r.ExternalAttributes = BitConverter.ToUInt32(b, p + 38);
			r.HeaderOffset = BitConverter.ToUInt32(b, p + 42);
			if (p + 46 + nameLength + extraLength + commentLength > b.Length)
				throw new ZipException("Invalid or corrupted ZIP archive.", ArchiveProblemType.CorruptedArchive);
			string name = r.TextEncoding.GetString(b, p + 46, nameLength).Replace('\\', '/');
			r._isDirectory = name.EndsWith("/", StringComparison.Ordinal) || ((r._versionMadeBy >> 8) == 0 && (r.ExternalAttributes & 0x10) != 0);
			r._path = "/" + name.Trim('/');
			r.ReadExtra(b, p + 46 + nameLength, extraLength);
			if (commentLength > 0)
				r.Comment = r.TextEncoding.GetString(b, p + 46 + nameLength + extraLength, commentLength);
			p += 46 + nameLength + extraLength + commentLength;
			return r;
		}

		private void ReadExtra(byte[] b, int start, int length)
		{
			MemoryStream other = new MemoryStream();
			int p = start, end = start + length;
			while (p + 4 <= end)
			{
				ushort id = BitConverter.ToUInt16(b, p);
				int size = BitConverter.ToUInt16(b, p + 2);
				int d = p + 4;
				if (d + size > end)
					break;
				switch (id)
				{
					case Zip64Id:
						if (_length == 0xFFFFFFFF && d + 8 <= p + 4 + size) { _length = BitConverter.ToInt64(b, d); d += 8; }
						if (_compressedLength == 0xFFFFFFFF && d + 8 <= p + 4 + size) { _compressedLength = BitConverter.ToInt64(b, d); d += 8; }
						if (HeaderOffset == 0xFFFFFFFF && d + 8 <= p + 4 + size) { HeaderOffset = BitConverter.ToInt64(b, d); }
						_zip64Local = true;
						break;
					case AesId:
						if (size >= 7)
							ExtraFields.Aes = new AesExtraField { VendorVersion = BitConverter.ToUInt16(b, d), Strength = b[d + 4], Method = (CompressionMethod)BitConverter.ToUInt16(b, d + 5) };
						break;
					case NtfsId:
						if (size >= 32 && BitConverter.ToUInt16(b, d + 4) == 1)
						{
							long atime = BitConverter.ToInt64(b, d + 16), ctime = BitConverter.ToInt64(b, d + 24);
							LastAccessTime = atime == 0 ? (DateTime?)null : DateTime.FromFileTimeUtc(atime).ToLocalTime();
							CreationTime = ctime == 0 ? (DateTime?)null : DateTime.FromFileTimeUtc(ctime).ToLocalTime();
						}
						break;
					default:
						other.Write(b, p, 4 + size);
						break;
				}
				p += 4 + size;
			}
			_otherExtra = other.ToArray();
		}

		#endregion

		#region DOS date and time

		internal static uint ToDos(DateTime t)
		{
			if (t.Year < 1980)
				t = new DateTime(1980, 1, 1);
			return (uint)((t.Year - 1980) << 25 | t.Month << 21 | t.Day << 16 | t.Hour << 11 | t.Minute << 5 | t.Second / 2);
		}

		internal static DateTime? FromDos(uint v)
		{
			int year = (int)(v >> 25) + 1980, month = (int)(v >> 21) & 15, day = (int)(v >> 16) & 31;
			int hour = (int)(v >> 11) & 31, minute = (int)(v >> 5) & 63, second = (int)(v & 31) * 2;
			if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month) || hour > 23 || minute > 59 || second > 59)
				return null;
			return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Local);
		}

		#endregion
	}
}
