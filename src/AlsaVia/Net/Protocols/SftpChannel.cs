/*
 * Runs the server side of an SFTP session over an SSH channel, mapping client requests onto an
 * IFileSystem rooted at the session's current directory. ProcessPacket accepts only an Init packet
 * until a version has been negotiated, then reads a request id and dispatches each packet to a
 * Process method. Open files and directories are kept in a slot list whose index is sent to the
 * client as a four-byte handle. Replies are built in one shared packet buffer, which the reply
 * ByteBuffer also wraps. Failures thrown while handling a request become status replies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlsaVia.Net.Protocols.Ssh;
using global::FileSystem;
using AlsaVia.Net.Protocols;
using AlsaVia;

namespace AlsaVia.Net.Protocols
{
	internal class SftpChannel : BufferedChannelBase
	{
		/// <summary>
		/// Raised for request-level errors; ProcessPacket logs it and sends its message back with
		/// the Resume status.
		/// </summary>
		private class SftpProtocolException : Exception
		{
			public SftpProtocolException(string message) : base(message)
			{
			}
		}

		/// <summary>
		/// State kept for one client handle; Id is its index in the handles list and is what the
		/// client sends back.
		/// </summary>
		private class OpenHandle
		{
			public readonly int Id;

			public readonly bool IsFile;

			public readonly string Path;

			public readonly IEntryEnumerator Handle;

			public readonly bool IsAppend;

			public readonly bool IsPositionless;

			/// <summary>
			/// Tracks the file position after the last read or write, so a request whose offset
			/// matches it needs no seek.
			/// </summary>
			public long Offset;

			/// <summary>
			/// IsAppend and IsPositionless come from the Authentication and Tunneling bits of the
			/// open flags; directory handles are created with no flags, so both stay false.
			/// </summary>
			public OpenHandle(int id, bool isFile, string path, IEntryEnumerator handle, ProtocolFeatures flags)
			{
				this.Id = id;
				this.IsFile = isFile;
				this.Path = path;
				this.Handle = handle;
				this.IsAppend = ((flags & ProtocolFeatures.Authentication) != 0);
				this.IsPositionless = ((flags & ProtocolFeatures.Tunneling) != 0);
			}
		}

		private const int MaxDataLength = 65536;

		private readonly byte[] packetBuffer;

		private readonly ByteBuffer replyBuffer;

		private readonly string currentDirectory;

		private readonly IFileSystem fileSystem;

		private readonly IProtocolSession session;

		private ISshStream stream;

		private readonly char[] invalidPathChars;

		private bool isWinScp;

		private int protocolVersion;

		private Encoding encoding;

		private readonly List<SftpChannel.OpenHandle> handles;

		public SftpChannel(IProtocolSession session, IFileSystem fileSystem) : base("sftp")
		{
			// 65549 is MaxDataLength plus the 13 header bytes ProcessRead writes in front of the
			// data, so a full read fits.
			this.packetBuffer = new byte[65549];
			// The reply buffer wraps the same array, so SendMessage and the Send helpers all write
			// into packetBuffer and each reply overwrites the previous one.
			this.replyBuffer = new ByteBuffer(this.packetBuffer);
			this.handles = new List<SftpChannel.OpenHandle>();
			this.session = session;
			this.encoding = session.GetEncoding();
			this.currentDirectory = session.GetCurrentDirectory();
			this.fileSystem = fileSystem;
			this.invalidPathChars = this.fileSystem.GetVolumeInfo().GetInvalidPathChars();
		}

		protected override void OnOpen(ISshStream stream)
		{
			this.stream = stream;
			// The flag is passed to EntryFormatter when long names are built for version 1 to 3
			// directory listings.
			this.isWinScp = stream.Name.StartsWith("WinSCP");
		}

		protected override void OnError(Exception exception)
		{
			this.session.ReportException(this.stream, exception);
		}

		protected override void OnClose()
		{
			// Closes every enumerator still open when the channel ends; slots emptied by
			// ProcessClose are null and skipped.
			foreach (SftpChannel.OpenHandle handle in this.handles)
			{
				if (handle != null)
				{
					IEntryEnumerator enumerator = handle.Handle;
					if (enumerator != null)
					{
						this.fileSystem.CloseFile(enumerator);
					}
				}
			}
			this.handles.Clear();
		}

		/// <summary>
		/// An empty path stands for the current directory; other paths go through GetRelativePath
		/// against it, and an ArgumentException from that becomes an "Invalid path." protocol
		/// error.
		/// </summary>
		private string ResolvePath(string path)
		{
			if (path.Length == 0)
			{
				return this.currentDirectory;
			}
			string text;
			try
			{
				text = this.fileSystem.GetRelativePath(this.currentDirectory, path);
			}
			catch (ArgumentException)
			{
				throw new SftpChannel.SftpProtocolException("Invalid path.");
			}
			return text;
		}

		/// <summary>
		/// Reuses the first empty slot so handle ids stay small; with slots [A, null, C] the new
		/// handle gets id 1, and with none empty it is appended at the end.
		/// </summary>
		private SftpChannel.OpenHandle AddHandle(bool isFile, string path, IEntryEnumerator enumerator, ProtocolFeatures flags)
		{
			int index = -1;
			for (int i = 0; i < this.handles.Count; i++)
			{
				if (this.handles[i] == null)
				{
					index = i;
					break;
				}
			}
			if (index < 0)
			{
				index = this.handles.Count;
				this.handles.Add(null);
			}
			SftpChannel.OpenHandle handle = new SftpChannel.OpenHandle(index, isFile, path, enumerator, flags);
			this.handles[index] = handle;
			return handle;
		}

		/// <summary>
		/// A handle must be a four-byte string holding a slot index that is in range and occupied;
		/// otherwise an "Invalid handle." status is sent and null returned, and callers then stop
		/// without replying again.
		/// </summary>
		private SftpChannel.OpenHandle ReadHandle(ByteBuffer packet, int requestId)
		{
			int length = packet.ReadInt32();
			if (length == 4)
			{
				int index = packet.ReadInt32();
				if (index >= 0 && index < this.handles.Count)
				{
					SftpChannel.OpenHandle handle = this.handles[index];
					if (handle != null)
					{
						return handle;
					}
				}
			}
			this.SendStatus(requestId, RequestKind.Resume, "Invalid handle.");
			return null;
		}

		/// <summary>
		/// Builds the attributes reply for an entry; below version 4 only the access-time flag is
		/// added, from version 4 creation and modify times are flagged too.
		/// </summary>
		private SftpFileAttributes GetAttributes(FileEntry entry)
		{
			FileAttributeFlags flags = FileAttributeFlags.Size | FileAttributeFlags.Permissions;
			if (this.protocolVersion < 4)
			{
				flags |= FileAttributeFlags.AccessTime;
			}
			else
			{
				flags |= FileAttributeFlags.AccessTime | FileAttributeFlags.CreateTime | FileAttributeFlags.ModifyTime;
			}
			// Bits are added to this base value by read-only state and kind; the device and
			// unknown cases replace the value entirely, dropping the bits set before.
			uint permissions = 256u;
			if ((entry.Attributes & ItemAttributes.ReadOnly) == 0)
			{
				permissions |= 128u;
			}
			FileType fileType;
			switch (entry.Kind)
			{
			case ItemKind.File:
				permissions |= 32768u;
				fileType = FileType.Regular;
				break;
			case ItemKind.Directory:
				permissions |= 16448u;
				fileType = FileType.Directory;
				break;
			case ItemKind.Device:
				permissions = 24576u;
				fileType = FileType.Special;
				break;
			default:
				permissions = 0u;
				fileType = FileType.Unknown;
				break;
			}
			DateTime accessTime = entry.AccessedTime;
			DateTime modifyTime = entry.ModifiedTime;
			DateTime createTime = entry.CreationTime;
			return new SftpFileAttributes(this.protocolVersion, flags, entry.Size, 0, 0, null, null, permissions, fileType, createTime, accessTime, modifyTime);
		}

		/// <summary>
		/// The same now value is used for every entry of one ReadDir reply; the long name is built
		/// only below version 4 and is null otherwise.
		/// </summary>
		private ListEntry CreateListEntry(FileEntry entry, DateTime now)
		{
			string longName;
			if (this.protocolVersion < 4)
			{
				longName = EntryFormatter.Format(entry, now, this.isWinScp, this.session.UserName, 1);
			}
			else
			{
				longName = null;
			}
			return new ListEntry(entry.Name, longName, this.GetAttributes(entry));
		}

		/// <summary>
		/// Converts client attributes into a FileEntry holding only times and size; fields whose
		/// flag is absent stay null.
		/// </summary>
		private static FileEntry ToFileEntry(SftpFileAttributes attributes)
		{
			FileAttributeFlags flags = attributes.Flags;
			DateTime? accessTime = null;
			DateTime? createTime = null;
			DateTime? modifyTime = null;
			long? size = null;
			// Below version 4 the single access-time flag carries both access and modify times, so
			// both are taken together.
			if (attributes.Version < 4)
			{
				if ((flags & FileAttributeFlags.AccessTime) != 0)
				{
					accessTime = new DateTime?(attributes.AccessTime);
					modifyTime = new DateTime?(attributes.ModifyTime);
				}
			}
			else
			{
				if ((flags & FileAttributeFlags.AccessTime) != 0)
				{
					accessTime = new DateTime?(attributes.AccessTime);
				}
				if ((flags & FileAttributeFlags.CreateTime) != 0)
				{
					createTime = new DateTime?(attributes.CreateTime);
				}
				if ((flags & FileAttributeFlags.ModifyTime) != 0)
				{
					modifyTime = new DateTime?(attributes.ModifyTime);
				}
			}
			if ((flags & FileAttributeFlags.Size) != 0)
			{
				size = new long?(attributes.Size);
			}
			return new FileEntry(null, null, null, size, createTime, modifyTime, accessTime);
		}

		/// <summary>
		/// Integrity selects the creating modes, with Keepalive taking precedence over
		/// Multiplexing; without Integrity, Keepalive or Multiplexing yields 0, which ProcessOpen
		/// rejects as an invalid open mode.
		/// </summary>
		private static FileOpenMode GetOpenMode(ProtocolFeatures flags)
		{
			if ((flags & ProtocolFeatures.Integrity) != 0)
			{
				if ((flags & ProtocolFeatures.Keepalive) != 0)
				{
					return FileOpenMode.CreateNew;
				}
				if ((flags & ProtocolFeatures.Multiplexing) != 0)
				{
					return FileOpenMode.Create;
				}
				return FileOpenMode.OpenOrCreate;
			}
			else
			{
				if ((flags & ProtocolFeatures.Keepalive) != 0)
				{
					return 0;
				}
				if ((flags & ProtocolFeatures.Multiplexing) != 0)
				{
					return 0;
				}
				return FileOpenMode.Open;
			}
		}

		/// <summary>
		/// Compression adds read access and Encryption adds write access; with neither set the
		/// result is 0 and ProcessOpen refuses the request.
		/// </summary>
		private static FileAccessMode GetAccessMode(ProtocolFeatures flags)
		{
			FileAccessMode accessMode = 0;
			if ((flags & ProtocolFeatures.Compression) != 0)
			{
				accessMode |= FileAccessMode.Read;
			}
			if ((flags & ProtocolFeatures.Encryption) != 0)
			{
				accessMode |= FileAccessMode.Write;
			}
			return accessMode;
		}

		protected override bool ProcessPacket(ByteBuffer packet)
		{
			PacketType type = (PacketType)packet.ReadByte();
			// A protocol version of 0 means no Init has been handled yet; any other first packet
			// makes this return false, and after negotiation an Init packet falls to the
			// unsupported default.
			if (this.protocolVersion == 0)
			{
				if (type != PacketType.Init)
				{
					return false;
				}
				this.ProcessInit(packet);
			}
			else
			{
				// Read before the try so every catch block can still address its status reply to
				// this request.
				int requestId = packet.ReadInt32();
				try
				{
					switch (type)
					{
					case PacketType.Open:
						this.ProcessOpen(packet, requestId);
						break;
					case PacketType.Close:
						this.ProcessClose(packet, requestId);
						break;
					case PacketType.Read:
						this.ProcessRead(packet, requestId);
						break;
					case PacketType.Write:
						this.ProcessWrite(packet, requestId);
						break;
					case PacketType.FSetStat:
						this.ProcessFSetStat(packet, requestId);
						break;
					case PacketType.OpenDir:
						this.ProcessOpenDir(packet, requestId);
						break;
					case PacketType.ReadDir:
						this.ProcessReadDir(packet, requestId);
						break;
					case PacketType.SetStat:
					case PacketType.Remove:
					case PacketType.MkDir:
					case PacketType.RmDir:
					case PacketType.RealPath:
						this.ProcessPathRequest(packet, requestId, type);
						break;
					case PacketType.LStat:
					case PacketType.FStat:
					case PacketType.Stat:
						this.ProcessStat(packet, requestId, type);
						break;
					// Rename is accepted only from version 2, ReadLink and Symlink only from
					// version 3; older sessions get "Request not supported."
					case PacketType.Rename:
						if (this.protocolVersion >= 2)
						{
							this.ProcessPathRequest(packet, requestId, type);
						}
						else
						{
							this.SendStatus(requestId, RequestKind.Flush, "Request not supported.");
						}
						break;
					case PacketType.ReadLink:
					case PacketType.Symlink:
						if (this.protocolVersion >= 3)
						{
							this.ProcessPathRequest(packet, requestId, type);
						}
						else
						{
							this.SendStatus(requestId, RequestKind.Flush, "Request not supported.");
						}
						break;
					default:
						this.SendStatus(requestId, RequestKind.Flush, "Request not supported.");
						break;
					}
				}
				catch (EndOfPacketException ex)
				{
					this.session.Log(LogLevel.Info, "SFTP packet parser error: {0}", new object[]
					{
						ex.Message
					});
					this.SendStatus(requestId, RequestKind.ReadRequest, "Error while parsing request.");
				}
				catch (SftpChannel.SftpProtocolException ex)
				{
					this.session.Log(LogLevel.Info, "SFTP protocol error: {0}", new object[]
					{
						ex.Message
					});
					this.SendStatus(requestId, RequestKind.Resume, ex.Message);
				}
				catch (FileSystemException ex)
				{
					// The native code is logged only when the error has a nonzero native code and
					// no mapped status.
					if (ex.NativeErrorCode != 0 && ex.Status == FileErrorCode.None)
					{
						this.session.Log(LogLevel.Debug, "Filesystem access error: {0} (0x{1:X8})", new object[]
						{
							ex.Message,
							ex.NativeErrorCode
						});
					}
					else
					{
						this.session.Log(LogLevel.Debug, "Filesystem access error: {0}", new object[]
						{
							ex.Message
						});
					}
					this.SendError(requestId, ex);
				}
				catch (Exception ex)
				{
					// Unexpected exceptions are reported to the session; if even the status reply
					// fails, false is returned instead of true.
					this.OnError(ex);
					try
					{
						this.SendStatus(requestId, RequestKind.Resume, "Internal server error.");
					}
					catch
					{
						return false;
					}
				}
			}
			return true;
		}

		private void ProcessInit(ByteBuffer packet)
		{
			int clientVersion = packet.ReadInt32();
			// Clamps the client's version into 1 to 4; a client offering 6 gets 4, one offering 0
			// gets 1.
			this.protocolVersion = Math.Max(1, Math.Min(clientVersion, 4));
			ExtensionListMessage reply;
			if (this.protocolVersion > 3)
			{
				// From version 4 strings are always UTF-8; older versions keep the session
				// encoding and advertise its web name to the client.
				this.encoding = Encoding.UTF8;
				reply = new ExtensionListMessage(this.protocolVersion, new string[]
				{
					"newline",
					AssemblyVersionHelper.NewLine
				});
			}
			else
			{
				reply = new ExtensionListMessage(this.protocolVersion, new string[]
				{
					"newline@sftp.ws",
					AssemblyVersionHelper.NewLine,
					"charset@sftp.ws",
					this.encoding.WebName
				});
			}
			// Both the incoming packet and the reply buffer must use the negotiated encoding
			// before any later string is read or written.
			packet.Encoding = this.encoding;
			this.replyBuffer.Encoding = this.encoding;
			// Sent with no request id, so SendMessage writes the type byte followed directly by
			// the body.
			this.SendMessage(default(int?), reply);
		}

		private void ProcessOpenDir(ByteBuffer packet, int requestId)
		{
			string path = this.ReadPath(packet);
			path = this.ResolvePath(path);
			IEntryEnumerator enumerator = this.fileSystem.OpenDirectory(path, "*");
			SftpChannel.OpenHandle handle = this.AddHandle(false, path, enumerator, 0);
			this.SendHandle(requestId, handle.Id);
		}

		private void ProcessOpen(ByteBuffer packet, int requestId)
		{
			string path = this.ReadPath(packet);
			ProtocolFeatures flags = (ProtocolFeatures)packet.ReadUInt32();
			// Any flag bit above the lowest seven is refused before the attributes are parsed.
			ProtocolFeatures unsupportedFlags = flags & (ProtocolFeatures)4294967168u;
			if (unsupportedFlags != 0)
			{
				this.SendStatus(requestId, RequestKind.Resume, "Unsupported file open mode.");
				return;
			}
			SftpFileAttributes attributes = new SftpFileAttributes(packet, this.protocolVersion);
			FileOpenMode openMode = SftpChannel.GetOpenMode(flags);
			if (openMode == 0)
			{
				this.SendStatus(requestId, RequestKind.Resume, "Invalid file open mode.");
				return;
			}
			FileAccessMode accessMode = SftpChannel.GetAccessMode(flags);
			if (accessMode == 0)
			{
				this.SendStatus(requestId, RequestKind.Resume, "Invalid file access mode.");
				return;
			}
			string fullPath = this.ResolvePath(path);
			// The attributes are converted here, but the result is not passed on to OpenFile.
			if ((flags & ProtocolFeatures.Integrity) != 0)
			{
				SftpChannel.ToFileEntry(attributes);
			}
			IEntryEnumerator file = this.fileSystem.OpenFile(fullPath, openMode, accessMode);
			SftpChannel.OpenHandle handle = this.AddHandle(true, fullPath, file, flags);
			this.SendHandle(requestId, handle.Id);
		}

		private void ProcessClose(ByteBuffer packet, int requestId)
		{
			SftpChannel.OpenHandle handle = this.ReadHandle(packet, requestId);
			if (handle == null)
			{
				return;
			}
			this.fileSystem.CloseFile(handle.Handle);
			// Emptying the slot lets AddHandle reuse this id for the next open.
			this.handles[handle.Id] = null;
			this.SendOk(requestId);
		}

		private void ProcessRead(ByteBuffer packet, int requestId)
		{
			SftpChannel.OpenHandle handle = this.ReadHandle(packet, requestId);
			if (handle == null)
			{
				return;
			}
			if (handle.IsAppend)
			{
				this.SendStatus(requestId, RequestKind.Resume, "Cannot read in append mode.");
				return;
			}
			// Seeking is skipped for positionless handles and when the offset equals the tracked
			// position, so sequential reads need no seek.
			long offset = packet.ReadInt64();
			if (!handle.IsPositionless && offset != handle.Offset)
			{
				handle.Offset = this.fileSystem.Seek(handle.Handle, SeekMode.Begin, offset);
			}
			int length = packet.ReadInt32();
			// A request for 100000 bytes is capped at 65536, the space left after the 13-byte
			// header.
			int remaining = Math.Min(length, MaxDataLength);
			int total = 0;
			bool endOfFile = false;
			while (remaining > 0)
			{
				// Data is read straight into the reply array after the header; a zero-byte read
				// ends the loop as end of file.
				int read = this.fileSystem.ReadBytes(handle.Handle, this.packetBuffer, 13 + total, remaining);
				if (read == 0)
				{
					endOfFile = true;
					break;
				}
				remaining -= read;
				total += read;
				handle.Offset += (long)read;
			}
			// A short read that got some bytes is still sent as data; only a read that got nothing
			// reports end of file.
			if (endOfFile && total == 0)
			{
				this.SendStatus(requestId, RequestKind.Start, "End of file.");
				return;
			}
			// The length prefix counts the type byte, request id and data count, 1 + 4 + 4 = 9,
			// plus the data; 1000 bytes read gives 1009 and 1013 bytes sent.
			ByteBuffer.PutUInt32(this.packetBuffer, 0, (uint)(total + 9));
			this.packetBuffer[4] = 103;
			ByteBuffer.PutUInt32(this.packetBuffer, 5, (uint)requestId);
			ByteBuffer.PutUInt32(this.packetBuffer, 9, (uint)total);
			this.SendData(this.packetBuffer, 0, 13 + total);
		}

		private void ProcessWrite(ByteBuffer packet, int requestId)
		{
			SftpChannel.OpenHandle handle = this.ReadHandle(packet, requestId);
			if (handle == null)
			{
				return;
			}
			long offset = packet.ReadInt64();
			// The client offset is always read to advance the parser, but append handles ignore it
			// and seek to the end.
			if (handle.IsAppend)
			{
				handle.Offset = this.fileSystem.Seek(handle.Handle, SeekMode.End, 0L);
			}
			else
			{
				if (!handle.IsPositionless && offset != handle.Offset)
				{
					handle.Offset = this.fileSystem.Seek(handle.Handle, SeekMode.Begin, offset);
				}
			}
			int length = packet.ReadInt32();
			byte[] data = packet.GetBuffer();
			int position = packet.Position;
			int available = packet.Length - position;
			// The declared length must fit in the bytes left in the packet; the data is then
			// written from the packet's own buffer without copying.
			if (length > available)
			{
				this.SendStatus(requestId, RequestKind.ReadRequest, "Badly formed packet received.");
				return;
			}
			this.fileSystem.WriteBytes(handle.Handle, data, position, length);
			handle.Offset += (long)length;
			this.SendOk(requestId);
		}

		private void ProcessReadDir(ByteBuffer packet, int requestId)
		{
			SftpChannel.OpenHandle handle = this.ReadHandle(packet, requestId);
			if (handle == null)
			{
				return;
			}
			DateTime now = DateTime.Now;
			List<ListEntry> entries = new List<ListEntry>();
			EntryListMessage reply = new EntryListMessage(entries);
			int totalSize = 0;
			FileEntry entry;
			while ((entry = this.fileSystem.ReadEntry(handle.Handle)) != null)
			{
				ListEntry listEntry = this.CreateListEntry(entry, now);
				entries.Add(listEntry);
				totalSize += listEntry.Size;
				// A batch ends once it holds more than 64 entries or reaches 16384 bytes, so up to
				// 65 entries can be sent; the next ReadDir continues from the enumerator's
				// position.
				if (entries.Count > 64 || totalSize >= 16384)
				{
					break;
				}
			}
			// A call that finds no more entries reports end of directory instead of an empty list.
			if (entries.Count > 0)
			{
				this.SendMessage(requestId, reply);
				return;
			}
			this.SendStatus(requestId, RequestKind.Start, "End of directory.");
		}

		/// <summary>
		/// Handles requests naming one path, plus the second path of Rename; cases that do not
		/// return fall through to a single OK reply.
		/// </summary>
		private void ProcessPathRequest(ByteBuffer packet, int requestId, PacketType type)
		{
			string path = this.ReadPath(packet);
			path = this.ResolvePath(path);
			switch (type)
			{
			case PacketType.SetStat:
			{
				SftpFileAttributes attributes = new SftpFileAttributes(packet, this.protocolVersion);
				FileEntry entry = SftpChannel.ToFileEntry(attributes);
				this.fileSystem.SetPathItemInfo(path, entry);
				break;
			}
			case PacketType.Remove:
				this.fileSystem.DeleteFile(path);
				break;
			case PacketType.MkDir:
			{
				SftpFileAttributes attributes = new SftpFileAttributes(packet, this.protocolVersion);
				FileEntry entry = SftpChannel.ToFileEntry(attributes);
				// A directory creation whose attributes carry the Modified field is refused before
				// anything is created.
				if ((entry.Fields & ItemInfoFields.Modified) != 0)
				{
					this.SendStatus(requestId, RequestKind.Resume, "Cannot set specified flags.");
					return;
				}
				this.fileSystem.CreateDirectory(path);
				break;
			}
			case PacketType.RmDir:
				this.fileSystem.RemoveDirectory(path);
				break;
			case PacketType.RealPath:
				// Answers with the resolved path as a one-entry name list rather than an OK
				// status.
				this.SendMessage(requestId, new EntryListMessage(new ListEntry(this.protocolVersion, path)));
				return;
			case PacketType.Rename:
			{
				string newPath = this.ReadPath(packet);
				newPath = this.ResolvePath(newPath);
				this.fileSystem.Rename(path, newPath);
				break;
			}
			case PacketType.ReadLink:
				this.SendStatus(requestId, RequestKind.Resume, "Not a symlink.");
				return;
			case PacketType.Symlink:
				this.SendStatus(requestId, RequestKind.Resume, "Symlinks not supported.");
				return;
			default:
				this.SendStatus(requestId, RequestKind.Resume, "Bad packet type.");
				break;
			}
			this.SendOk(requestId);
		}

		private void ProcessStat(ByteBuffer packet, int requestId, PacketType type)
		{
			string path;
			switch (type)
			{
			case PacketType.LStat:
			case PacketType.Stat:
				path = this.ReadPath(packet);
				path = this.ResolvePath(path);
				break;
			case PacketType.FStat:
			{
				SftpChannel.OpenHandle handle = this.ReadHandle(packet, requestId);
				if (handle == null)
				{
					return;
				}
				// The stored path of the handle is used, so the file system is queried by path,
				// not through the open enumerator.
				path = handle.Path;
				break;
			}
			default:
				this.SendStatus(requestId, RequestKind.Resume, "Bad packet type.");
				return;
			}
			// From version 4 a further 32-bit field follows the path or handle; it is read and
			// ignored.
			if (this.protocolVersion >= 4)
			{
				packet.ReadUInt32();
			}
			FileEntry entry = this.fileSystem.GetItemInfo(path);
			if (entry == null)
			{
				this.SendStatus(requestId, RequestKind.Stop, "File not found.");
				return;
			}
			SftpFileAttributes attributes = this.GetAttributes(entry);
			this.SendMessage(requestId, new SingleEntryMessage(attributes));
		}

		private void ProcessFSetStat(ByteBuffer packet, int requestId)
		{
			SftpChannel.OpenHandle handle = this.ReadHandle(packet, requestId);
			if (handle == null)
			{
				return;
			}
			SftpFileAttributes attributes = new SftpFileAttributes(packet, this.protocolVersion);
			FileEntry entry = SftpChannel.ToFileEntry(attributes);
			this.fileSystem.SetHandleItemInfo(handle.Handle, entry);
			this.SendOk(requestId);
		}

		/// <summary>
		/// Paths containing a character the volume reports as invalid raise an Unsupported file
		/// system error, which SendError turns into a status reply.
		/// </summary>
		private string ReadPath(ByteBuffer packet)
		{
			string text = packet.ReadRawString();
			if (text.IndexOfAny(this.invalidPathChars) >= 0)
			{
				throw new FileSystemException(FileErrorCode.Unsupported, "Invalid path.");
			}
			return text;
		}

		/// <summary>
		/// Maps file system error codes to status values; AlreadyExists and Unsupported get a
		/// distinct status only from version 4, and SendStatus may still lower others for older
		/// versions.
		/// </summary>
		private void SendError(int requestId, FileSystemException exception)
		{
			RequestKind status;
			switch (exception.Status)
			{
			case FileErrorCode.NotFound:
				status = RequestKind.Stop;
				break;
			case FileErrorCode.AlreadyExists:
			case FileErrorCode.Unsupported:
				if (this.protocolVersion >= 4)
				{
					status = RequestKind.Rename;
				}
				else
				{
					status = RequestKind.Stop;
				}
				break;
			case FileErrorCode.AccessDenied:
				status = RequestKind.Pause;
				break;
			case FileErrorCode.InvalidHandle:
				status = RequestKind.Close;
				break;
			case FileErrorCode.NameTooLong:
				status = RequestKind.Delete;
				break;
			default:
				status = RequestKind.Resume;
				break;
			}
			this.SendStatus(requestId, status, exception.Message);
		}

		private void SendStatus(int requestId, RequestKind status, string message)
		{
			// Below version 4 any status at or above Close is sent as Resume instead.
			if (this.protocolVersion < 4 && status >= RequestKind.Close)
			{
				status = RequestKind.Resume;
			}
			this.SendMessage(requestId, new TypedStringMessage(status, message));
		}

		private void SendHandle(int requestId, int handleId)
		{
			// Length 13 counts the type byte, request id, string length 4 and the four-byte handle
			// index, giving 17 bytes in total.
			ByteBuffer.PutUInt32(this.packetBuffer, 0, 13u);
			this.packetBuffer[4] = 102;
			ByteBuffer.PutUInt32(this.packetBuffer, 5, (uint)requestId);
			ByteBuffer.PutUInt32(this.packetBuffer, 9, 4u);
			ByteBuffer.PutUInt32(this.packetBuffer, 13, (uint)handleId);
			this.SendData(this.packetBuffer, 0, 17);
		}

		private void SendOk(int requestId)
		{
			// Length 19 counts the type byte, request id, a zero status, a two-byte message with
			// its length, and a zero-length trailing string, giving 23 bytes sent.
			ByteBuffer.PutUInt32(this.packetBuffer, 0, 19u);
			this.packetBuffer[4] = 101;
			ByteBuffer.PutUInt32(this.packetBuffer, 5, (uint)requestId);
			ByteBuffer.PutUInt32(this.packetBuffer, 9, 0u);
			ByteBuffer.PutUInt32(this.packetBuffer, 13, 2u);
			this.packetBuffer[17] = 79;
			this.packetBuffer[18] = 75;
			ByteBuffer.PutUInt32(this.packetBuffer, 19, 0u);
			this.SendData(this.packetBuffer, 0, 23);
		}

		private void SendMessage(int? requestId, ProtocolMessage message)
		{
			this.replyBuffer.Length = 0;
			// A zero placeholder reserves the length prefix; the real length is patched in once
			// the body has been written.
			this.replyBuffer.WriteInt32(0);
			this.replyBuffer.WriteByte((byte)message.Type);
			if (requestId != null)
			{
				this.replyBuffer.WriteInt32(requestId.Value);
			}
			message.WriteTo(this.replyBuffer);
			int length = this.replyBuffer.Length;
			length -= 4;
			// Only the lower three bytes of the length are patched; the top byte keeps the zero
			// from the placeholder. A 25-byte reply gets length 21.
			this.packetBuffer[1] = (byte)(length >> 16 & 255);
			this.packetBuffer[2] = (byte)(length >> 8 & 255);
			this.packetBuffer[3] = (byte)(length & 255);
			length += 4;
			// The bytes are sent from packetBuffer because replyBuffer writes into that same
			// array.
			this.SendData(this.packetBuffer, 0, length);
		}
	}
}
