/*
 * Runs the SFTP request/reply exchange over either a throttled channel or a raw socket, framing
 * outgoing messages with a 4-byte big-endian length and parsing incoming packets into reply
 * objects. One of the two InitializeOver methods must run first: it stores the transport, sends
 * the init packet and records the server's version, text encoding and platform. Each operation
 * takes a fresh request id, registers it in _pending, sends and waits. Whichever thread is reading
 * parks replies for other ids in _pending, so several requests can be in flight at once. Streamed
 * reads register a ChunkState instead, and their data goes straight to its stream as it arrives.
 */
using AlsaVia.FileSystem;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace AlsaVia.Net
{
	internal class SftpChannel
	{
		/// <summary>
		/// Starting size of _receiveBuffer; EnsureBuffered doubles it whenever a packet does not
		/// fit.
		/// </summary>
		private const int InitialBufferSize = 32768;
		/// <summary>
		/// Upper bound on a whole incoming packet, length prefix included; ReceiveMessage rejects
		/// larger declared lengths.
		/// </summary>
		private const int MaxPacketLength = 2097152;

		/// <summary>
		/// Milliseconds WaitForReply may spend before throwing a timeout; set through Timeout.
		/// </summary>
		private int _timeout = 60000;
		private readonly Sftp _client;
		private System.Text.Encoding _encoding;
		private bool _revertSymlinkArguments;
		/// <summary>
		/// Version offered in the init packet: 3 when the settings disable SFTP v4, otherwise 4.
		/// </summary>
		private int _requestedVersion;
		private byte[] _receiveBuffer = new byte[InitialBufferSize];
		private ServerVariant _serverVariant;
		private readonly object _sendLock = new object();
		private readonly object _receiveLock = new object();
		/// <summary>
		/// Set only for ServerVariant.Utf8Strict; it turns the TextEncoding setter into a no-op and
		/// is passed to NameReply.
		/// </summary>
		private bool _forceUtf8;
		/// <summary>
		/// Exactly one of _throttle and _socket is set, by InitializeOverChannel or
		/// InitializeOverSocket; every send, receive and poll checks _throttle first.
		/// </summary>
		private ChannelThrottle _throttle;
		private ISocket _socket;
		/// <summary>
		/// Count of bytes at the start of _receiveBuffer that were received but not yet consumed;
		/// this may include the beginning of the next packet.
		/// </summary>
		private int _bufferedLength;
		/// <summary>
		/// Maps request id to this channel (plain request), a ChunkState (streamed read), or the
		/// already received BinarySerializable once its reply has been parked.
		/// </summary>
		private readonly Hashtable _pending = new Hashtable();
		/// <summary>
		/// Shared serialization buffer for outgoing messages, so it is used only under _sendLock.
		/// </summary>
		private readonly PacketWriter _packetStream;
		/// <summary>
		/// Incremented atomically by NextRequestId and allowed to wrap around.
		/// </summary>
		private int _lastRequestId;
		/// <summary>
		/// Environment.TickCount of the last successful receive, updated in EnsureBuffered.
		/// </summary>
		private int _lastActivityTick;
		/// <summary>
		/// Null until Initialize parses the version reply; members that read it need initialization
		/// first.
		/// </summary>
		private SftpVersionPacket _version;
		private bool _posixRenameSupported;

		/// <summary>
		/// Applies the server variant. Utf8Strict pins UTF-8 for good. Utf8 only starts with UTF-8,
		/// so a later TextEncoding set or the negotiated version may change it. Both OpenSSH
		/// variants force _revertSymlinkArguments on.
		/// </summary>
		public SftpChannel(Sftp client, System.Text.Encoding encoding, ServerVariant serverVariant)
		{
			_revertSymlinkArguments = client.Settings.RevertSymlinkArguments;
			switch (serverVariant)
			{
				case ServerVariant.Utf8Strict:
					_forceUtf8 = true;
					encoding = System.Text.Encoding.UTF8;
					break;
				case ServerVariant.Utf8:
					encoding = System.Text.Encoding.UTF8;
					break;
				case ServerVariant.OpenSsh:
				case ServerVariant.LegacyOpenSsh:
					_revertSymlinkArguments = true;
					break;
			}
			_client = client;
			_encoding = encoding;
			_packetStream = new PacketWriter(encoding);
			_requestedVersion = (client.Settings.DisableSftp4 ? 3 : 4);
			_serverVariant = serverVariant;
			_lastActivityTick = Environment.TickCount;
		}

		public int Timeout
		{
			set
			{
				_timeout = value;
			}
		}

		public int ServerVersion
		{
			get
			{
				// Throws NullReferenceException if read before initialization, since _version is
				// set only by Initialize.
				return _version.Version;
			}
		}

		public System.Text.Encoding TextEncoding
		{
			set
			{
				// With Utf8Strict the encoding stays UTF-8 whatever the caller sets.
				if (_forceUtf8)
				{
					return;
				}
				_encoding = value;
				_packetStream.TextEncoding = value;
			}
		}

		public int LastActivityTick
		{
			get
			{
				return _lastActivityTick;
			}
		}

		/// <summary>
		/// Returns ids in 1..2^31: the increment is masked to 31 bits and 0 is replaced by
		/// 2147483648. Example: when the counter reaches int.MinValue (0x80000000) the mask gives
		/// 0, so 2147483648 is returned instead. Zero stays out because ReceiveMessage reports
		/// version packets with id 0.
		/// </summary>
		private uint NextRequestId()
		{
			uint requestId = (uint)(Interlocked.Increment(ref _lastRequestId) & int.MaxValue);
			if (requestId == 0u)
			{
				requestId = 2147483648u;
			}
			return requestId;
		}

		/// <summary>
		/// The caller's server type is the fallback used when the server announces no newline
		/// convention.
		/// </summary>
		public SftpServerType InitializeOverChannel(ChannelThrottle throttle, SftpServerType serverType, ChannelContext context)
		{
			_throttle = throttle;
			return Initialize(serverType, context);
		}

		/// <summary>
		/// With no caller hint, the platform falls back to Unknown when the server announces no
		/// newline convention.
		/// </summary>
		public SftpServerType InitializeOverSocket(ISocket socket, ChannelContext context)
		{
			_socket = socket;
			return Initialize(SftpServerType.Unknown, context);
		}

		/// <summary>
		/// Sends the init packet and reads the very next message directly with ReceiveMessage,
		/// bypassing _pending; CheckReply throws unless that message is a version packet. Returns
		/// the detected platform.
		/// </summary>
		private SftpServerType Initialize(SftpServerType serverType, ChannelContext context)
		{
			SftpInitPacket init = new SftpInitPacket(_requestedVersion);
			SendMessage(init, context);
			BinarySerializable reply;
			ReceiveMessage(out reply);
			_client.LogReply(init.GetType(), reply, context);
			CheckReply(reply, typeof(SftpVersionPacket));
			_version = (SftpVersionPacket)reply;
			_version.Variant = _serverVariant;
			// Versions above 3 always use UTF-8 for strings. For version 3 a charset extension may
			// name another encoding; if GetEncoding rejects the name, the current encoding is
			// kept.
			if (_version.Version > 3)
			{
				_encoding = System.Text.Encoding.UTF8;
			}
			else
			{
				string charset = _version.GetExtension("charset@sftp.ws");
				if (charset != null)
				{
					try
					{
						_encoding = System.Text.Encoding.GetEncoding(charset);
					}
					catch
					{
					}
				}
			}
			_packetStream.TextEncoding = _encoding;
			string platform = "";
			// The newline extension decides the platform: "\r\n" means Windows, "\n" means Unix,
			// any other value means Unknown, and absence keeps the caller's hint.
			string newline = _version.GetExtension("newline") ?? _version.GetExtension("newline@sftp.ws");
			SftpServerType detectedType;
			if (newline == null)
			{
				detectedType = serverType;
			}
			else if (newline == "\r\n")
			{
				detectedType = SftpServerType.Windows;
			}
			else if (newline == "\n")
			{
				detectedType = SftpServerType.Unix;
			}
			else
			{
				detectedType = SftpServerType.Unknown;
				platform = " on an unknown platform";
			}
			// The posix-rename extension overrides the newline result with Unix and enables
			// SftpPosixRenamePacket in Rename.
			if (_version.GetExtension("posix-rename@openssh.com") == "1")
			{
				detectedType = SftpServerType.Unix;
				_posixRenameSupported = true;
				_revertSymlinkArguments = true;
			}
			switch (detectedType)
			{
				case SftpServerType.Unix:
					platform = " on a Unix-like platform";
					break;
				case SftpServerType.Windows:
					platform = " on a Windows-like platform";
					break;
			}
			_client.WriteLog(LogLevel.Info, "Info", "Using SFTP v{0}{1}.", new object[]
			{
				_version.Version,
				platform
			});
			return detectedType;
		}

		/// <summary>
		/// Status 2 (no such file) yields null when throwIfMissing is false; every other status, or
		/// an unexpected reply, throws through CheckReply.
		/// </summary>
		public SftpHandle OpenHandle(string path, SftpOpenFlags flags, bool throwIfMissing, ChannelContext context)
		{
			uint requestId = NextRequestId();
			OpenRequest request = new OpenRequest(requestId, path, flags, _version);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			SftpStatusPacket status = reply as SftpStatusPacket;
			if (status != null && status.StatusCode == 2u && !throwIfMissing)
			{
				return null;
			}
			CheckReply(reply, typeof(SftpHandlePacket));
			SftpHandlePacket handle = (SftpHandlePacket)reply;
			return new SftpHandle(handle.Handle);
		}

		/// <summary>
		/// Any status reply, including success, yields null when throwOnError is false. The status
		/// is handed back through the out parameter either way, and it is null when a handle came
		/// back.
		/// </summary>
		public SftpHandle OpenDirectory(string path, bool throwOnError, out SftpStatusPacket status, ChannelContext context)
		{
			uint requestId = NextRequestId();
			SftpOpenDirPacket request = new SftpOpenDirPacket(requestId, path);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			status = (reply as SftpStatusPacket);
			if (status != null && !throwOnError)
			{
				return null;
			}
			CheckReply(reply, typeof(SftpHandlePacket));
			SftpHandlePacket handle = (SftpHandlePacket)reply;
			return new SftpHandle(handle.Handle);
		}

		/// <summary>
		/// With ignoreErrors, failures while sending or waiting are swallowed, but a non-OK status
		/// that does arrive still throws from CheckReply.
		/// </summary>
		public void CloseHandle(SftpHandle handle, bool ignoreErrors, ChannelContext context)
		{
			uint requestId = NextRequestId();
			CloseRequest request = new CloseRequest(requestId, handle.Data);
			BinarySerializable reply;
			try
			{
				reply = ExecuteRequest(request, requestId, context);
			}
			catch
			{
				if (!ignoreErrors)
				{
					throw;
				}
				return;
			}
			CheckReply(reply, null);
		}

		/// <summary>
		/// Returns null on status 1 (end of file); otherwise it returns the data bytes of the
		/// reply.
		/// </summary>
		public byte[] ReadData(SftpHandle handle, long offset, int length, ChannelContext context)
		{
			uint requestId = NextRequestId();
			ReadRequest request = new ReadRequest(requestId, handle.Data, offset, length);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			SftpStatusPacket status = reply as SftpStatusPacket;
			if (status != null && status.StatusCode == 1u)
			{
				return null;
			}
			CheckReply(reply, typeof(SftpDataPacket));
			SftpDataPacket data = (SftpDataPacket)reply;
			return data.Data;
		}

		/// <summary>
		/// Streamed read: the ChunkState is registered under the request id, so ReceiveMessage
		/// writes the data into its stream directly. Checksum receives the id so ProcessDataReply
		/// can stamp it on the reply it builds. Pair each call with GetReadCount.
		/// </summary>
		public void BeginRead(SftpHandle handle, long offset, int length, ChunkState chunk, ChannelContext context)
		{
			uint requestId = NextRequestId();
			chunk.Checksum = requestId;
			ReadRequest request = new ReadRequest(requestId, handle.Data, offset, length);
			SendRequest(request, requestId, chunk, context);
		}

		/// <summary>
		/// Completes a BeginRead by returning the byte count that ProcessDataReply recorded, or
		/// null on end of file; by this point the data itself is already in the chunk's stream.
		/// </summary>
		public int? GetReadCount(uint requestId, ChannelContext context)
		{
			BinarySerializable reply = WaitForReply(requestId, false);
			_client.LogReply(typeof(ReadRequest), reply, context);
			SftpStatusPacket status = reply as SftpStatusPacket;
			if (status != null && status.StatusCode == 1u)
			{
				return default(int?);
			}
			CheckReply(reply, typeof(SftpDataPacket));
			SftpDataPacket data = (SftpDataPacket)reply;
			return data.DataLength;
		}

		public void WriteData(SftpHandle handle, long offset, byte[] buffer, int index, int count, ChannelContext context)
		{
			uint requestId = NextRequestId();
			WriteRequest request = new WriteRequest(requestId, handle.Data, offset, buffer, index, count);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			CheckReply(reply, null);
		}

		/// <summary>
		/// Sends without waiting and returns the id; EndWrite must be called with that id so its
		/// reply is taken out of _pending.
		/// </summary>
		public uint BeginWrite(SftpHandle handle, long offset, byte[] buffer, int index, int count, ChannelContext context)
		{
			uint requestId = NextRequestId();
			WriteRequest request = new WriteRequest(requestId, handle.Data, offset, buffer, index, count);
			SendRequest(request, requestId, null, context);
			return requestId;
		}

		/// <summary>
		/// Blocks until the reply for requestId arrives or is found already parked, and throws on
		/// any status other than OK.
		/// </summary>
		public void EndWrite(uint requestId, ChannelContext context)
		{
			BinarySerializable reply = WaitForReply(requestId, false);
			_client.LogReply(typeof(WriteRequest), reply, context);
			CheckReply(reply, null);
		}

		/// <summary>
		/// Any status reply yields null when throwOnError is false; otherwise an AttributesReply is
		/// required, and the returned item has no name or path.
		/// </summary>
		public SftpItem Stat(SftpHandle handle, SftpAttributeFlags flags, bool throwOnError, ChannelContext context)
		{
			uint requestId = NextRequestId();
			FstatRequest request = new FstatRequest(requestId, handle.Data, flags, _version.Version);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			SftpStatusPacket status = reply as SftpStatusPacket;
			if (status != null && !throwOnError)
			{
				return null;
			}
			CheckReply(reply, typeof(AttributesReply));
			AttributesReply attributes = (AttributesReply)reply;
			return new SftpItem(null, null, attributes.Attributes);
		}

		/// <summary>
		/// Status 2 (no such file) and status 10 (no such path) count as missing, and status 3
		/// (permission denied) as denied; each yields null when its throw flag is false. The status
		/// is returned through the out parameter in every case.
		/// </summary>
		public SftpItem StatPath(string path, bool followLinks, bool throwIfMissing, bool throwIfDenied, SftpAttributeFlags flags, out SftpStatusPacket status, ChannelContext context)
		{
			uint requestId = NextRequestId();
			StatRequest request = new StatRequest(requestId, path, followLinks, flags, _version.Version);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			status = (reply as SftpStatusPacket);
			if (status != null)
			{
				if (status.StatusCode == 2u && !throwIfMissing)
				{
					return null;
				}
				if (status.StatusCode == 10u && !throwIfMissing)
				{
					return null;
				}
				if (status.StatusCode == 3u && !throwIfDenied)
				{
					return null;
				}
			}
			CheckReply(reply, typeof(AttributesReply));
			AttributesReply attributes = (AttributesReply)reply;
			return new SftpItem(path, path, attributes.Attributes);
		}

		public void SetStatPath(string path, SftpAttributes attributes, ChannelContext context)
		{
			uint requestId = NextRequestId();
			SetStatRequest request = new SetStatRequest(requestId, path, attributes, _version);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			CheckReply(reply, null);
		}

		public void SetStat(SftpHandle handle, SftpAttributes attributes, ChannelContext context)
		{
			uint requestId = NextRequestId();
			FSetStatRequest request = new FSetStatRequest(requestId, handle.Data, attributes, _version);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			CheckReply(reply, null);
		}

		/// <summary>
		/// Returns null on status 1 (end of file), which ends a listing; otherwise it returns the
		/// items of one name reply, so the caller repeats until it gets null.
		/// </summary>
		public SftpItem[] ReadDirectory(SftpHandle handle, ChannelContext context)
		{
			uint requestId = NextRequestId();
			ReadDirRequest request = new ReadDirRequest(requestId, handle.Data);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			SftpStatusPacket status = reply as SftpStatusPacket;
			if (status != null && status.StatusCode == 1u)
			{
				return null;
			}
			CheckReply(reply, typeof(NameReply));
			NameReply names = (NameReply)reply;
			return names.Items;
		}

		public void RemoveDirectory(string path, ChannelContext context)
		{
			uint requestId = NextRequestId();
			RmdirRequest request = new RmdirRequest(requestId, path);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			CheckReply(reply, null);
		}

		public void CreateSymlink(string path, ChannelContext context)
		{
			uint requestId = NextRequestId();
			MkdirRequest request = new MkdirRequest(requestId, path, _version);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			CheckReply(reply, null);
		}

		public void MakeDirectory(string path, ChannelContext context)
		{
			uint requestId = NextRequestId();
			SftpRemovePacket request = new SftpRemovePacket(requestId, path);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			CheckReply(reply, null);
		}

		/// <summary>
		/// The posix-rename extension is used only when overwriting is requested and the server
		/// advertised it; otherwise a plain rename is sent.
		/// </summary>
		public void Rename(string oldPath, string newPath, bool overwrite, ChannelContext context)
		{
			uint requestId = NextRequestId();
			BinarySerializable request;
			if (overwrite && _posixRenameSupported)
			{
				request = new SftpPosixRenamePacket(requestId, oldPath, newPath);
			}
			else
			{
				request = new SftpRenamePacket(requestId, oldPath, newPath);
			}
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			CheckReply(reply, null);
		}

		/// <summary>
		/// The reply must be a name reply with exactly one item, whose name is returned; any other
		/// count is a protocol violation.
		/// </summary>
		public string RealPath(string path, ChannelContext context)
		{
			uint requestId = NextRequestId();
			ReadLinkRequest request = new ReadLinkRequest(requestId, path);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			CheckReply(reply, typeof(NameReply));
			NameReply names = (NameReply)reply;
			SftpItem[] items = names.Items;
			if (items.Length != 1)
			{
				throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.ServerProtocolViolation);
			}
			return items[0].Name;
		}

		/// <summary>
		/// Status 2 always yields null; status 4 (failure) yields null only when throwIfNotLink is
		/// false. The same single-item rule as in RealPath applies.
		/// </summary>
		public string ReadLink(string path, bool throwIfNotLink, ChannelContext context)
		{
			uint requestId = NextRequestId();
			RealPathRequest request = new RealPathRequest(requestId, path);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			SftpStatusPacket status = reply as SftpStatusPacket;
			if (status != null && (status.StatusCode == 2u || (!throwIfNotLink && status.StatusCode == 4u)))
			{
				return null;
			}
			CheckReply(reply, typeof(NameReply));
			NameReply names = (NameReply)reply;
			SftpItem[] items = names.Items;
			if (items.Length != 1)
			{
				throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.ServerProtocolViolation);
			}
			return items[0].Name;
		}

		/// <summary>
		/// Sent without waiting; the reply is collected later by TryReceiveReply, which logs it as
		/// a RealPathRequest reply.
		/// </summary>
		public uint BeginGetCurrentDirectory()
		{
			uint requestId = NextRequestId();
			RealPathRequest request = new RealPathRequest(requestId, ".");
			SendRequest(request, requestId, null, null);
			return requestId;
		}

		/// <summary>
		/// Polls without blocking and returns false when the reply is not available after at most
		/// one message is read. The reply is only logged, not returned.
		/// </summary>
		public bool TryReceiveReply(uint requestId)
		{
			BinarySerializable reply = WaitForReply(requestId, true);
			if (reply == null)
			{
				return false;
			}
			_client.LogReply(typeof(RealPathRequest), reply, null);
			return true;
		}

		/// <summary>
		/// Only an OK status counts as success; the request carries _revertSymlinkArguments along
		/// with name and data.
		/// </summary>
		public void SendExtended(string name, string data, ChannelContext context)
		{
			uint requestId = NextRequestId();
			SymlinkRequest request = new SymlinkRequest(requestId, name, data, _revertSymlinkArguments);
			BinarySerializable reply = ExecuteRequest(request, requestId, context);
			CheckReply(reply, null);
		}

		/// <summary>
		/// Passes when the reply has the expected type. Otherwise a non-status reply is a protocol
		/// violation, and a non-zero status becomes an SftpException carrying that status. An OK
		/// status passes only when expectedType is null. Example: expecting SftpHandlePacket but
		/// getting status 0 throws "Unexpected reply".
		/// </summary>
		private static void CheckReply(BinarySerializable message, Type expectedType)
		{
			if (message.GetType() == expectedType)
			{
				return;
			}
			SftpStatusPacket status = message as SftpStatusPacket;
			if (status == null)
			{
				throw new SftpException(string.Format(CultureInfo.InvariantCulture, "Unexpected reply {0} was received.", new object[]
				{
					message.GetType().Name
				}), SftpExceptionStatus.ServerProtocolViolation);
			}
			if (status.StatusCode != 0u)
			{
				throw new SftpException(status);
			}
			if (expectedType != null)
			{
				throw new SftpException(string.Format(CultureInfo.InvariantCulture, "Unexpected reply {0} was received.", new object[]
				{
					message.GetType().Name
				}), SftpExceptionStatus.ServerProtocolViolation);
			}
		}

		/// <summary>
		/// Four zero bytes reserve the length prefix, the message writes its body, and the prefix
		/// is then back-filled big-endian with the body length. Example: a 13-byte body gives 17
		/// bytes sent, with prefix 00 00 00 0D. The lock keeps concurrent senders from interleaving
		/// in the shared buffer and on the wire; logging happens after the lock is released.
		/// </summary>
		private void SendMessage(BinarySerializable message, ChannelContext context)
		{
			byte[] buffer;
			int length;
			lock (_sendLock)
			{
				_packetStream.SetLength(0L);
				_packetStream.WriteByte(0);
				_packetStream.WriteByte(0);
				_packetStream.WriteByte(0);
				_packetStream.WriteByte(0);
				message.WriteContents(_packetStream);
				buffer = _packetStream.GetBuffer();
				length = (int)(_packetStream.Length - 4L);
				buffer[0] = (byte)(length >> 24 & 255);
				buffer[1] = (byte)(length >> 16 & 255);
				buffer[2] = (byte)(length >> 8 & 255);
				buffer[3] = (byte)(length & 255);
				if (_throttle != null)
				{
					_throttle.ThrottledSend(buffer, 0, length + 4);
				}
				else
				{
					_socket.Send(buffer, 0, length + 4, SocketFlags.None);
				}
				_packetStream.SetLength(0L);
			}
			_client.LogRequest(message, context);
		}

		/// <summary>
		/// The id is registered before sending, so a reply read by another thread right after the
		/// send finds its owner. If sending fails, the entry is removed again. Hashtable.Add throws
		/// if the id is still pending.
		/// </summary>
		private void SendRequest(BinarySerializable request, uint requestId, ChunkState chunk, ChannelContext context)
		{
			object entry;
			lock (_pending.SyncRoot)
			{
				// The channel itself marks a plain request; a ChunkState marks a streamed read
				// whose data ReceiveMessage handles.
				entry = ((chunk == null) ? (object)this : chunk);
				_pending.Add(requestId, entry);
			}
			try
			{
				SendMessage(request, context);
			}
			catch
			{
				lock (_pending.SyncRoot)
				{
					_pending.Remove(requestId);
					throw;
				}
			}
		}

		/// <summary>
		/// Synchronous round trip used by most operations: register and send, wait for the matching
		/// reply, then log it.
		/// </summary>
		private BinarySerializable ExecuteRequest(BinarySerializable request, uint requestId, ChannelContext context)
		{
			SendRequest(request, requestId, null, context);
			BinarySerializable reply = WaitForReply(requestId, false);
			_client.LogReply(request.GetType(), reply, context);
			return reply;
		}

		/// <summary>
		/// Only one thread reads at a time, under _receiveLock. Each pass first takes an already
		/// parked reply for requestId, then reads one message. A reply for another pending id is
		/// parked in that id's slot for its owner. A reply for an unknown id, or for a slot that
		/// already holds a reply, is a protocol violation.
		/// </summary>
		private BinarySerializable WaitForReply(uint requestId, bool poll)
		{
			int tickCount = Environment.TickCount;
			while (true)
			{
				lock (_receiveLock)
				{
					lock (_pending.SyncRoot)
					{
						BinarySerializable stored = _pending[requestId] as BinarySerializable;
						if (stored != null)
						{
							_pending.Remove(requestId);
							return stored;
						}
					}
					// In poll mode, with nothing buffered and the transport not readable, the call
					// returns null at once instead of blocking in ReceiveMessage.
					if (poll && _bufferedLength == 0)
					{
						bool readable;
						if (_throttle != null)
						{
							readable = _throttle.Channel.Poll(0, SocketSelectMode.SelectRead);
						}
						else
						{
							readable = _socket.Poll(0, SocketSelectMode.SelectRead);
						}
						if (!readable)
						{
							return null;
						}
					}
					BinarySerializable reply;
					uint replyId = ReceiveMessage(out reply);
					lock (_pending.SyncRoot)
					{
						if (replyId == requestId)
						{
							_pending.Remove(requestId);
							return reply;
						}
						object entry = _pending[replyId];
						if (entry == null || entry is BinarySerializable)
						{
							throw new SftpException("Reply for an unknown request was received.", SftpExceptionStatus.ServerProtocolViolation);
						}
						_pending[replyId] = reply;
					}
				}
				// Poll mode reads at most one message per call, even if that message belonged to
				// another request.
				if (poll)
				{
					return null;
				}
				// Elapsed time is measured from entry and checked only after a message for another
				// id has been handled. The int subtraction still gives the right difference when
				// TickCount wraps.
				if (Environment.TickCount - tickCount > _timeout)
				{
					throw new SftpException("Timeout exceeded.", SftpExceptionStatus.ServerProtocolViolation);
				}
			}
		}

		/// <summary>
		/// Makes sure at least count bytes are buffered. The buffer grows by doubling while keeping
		/// the bytes already held, e.g. from 32768 to 131072 when 70000 bytes are needed. Each
		/// receive asks for all free space, so bytes of the next packet may be read too; they stay
		/// behind the current one.
		/// </summary>
		private void EnsureBuffered(int count)
		{
			if (count > _receiveBuffer.Length)
			{
				int size;
				for (size = _receiveBuffer.Length; size < count; size *= 2)
				{
				}
				byte[] destinationArray = new byte[size];
				Array.Copy(_receiveBuffer, 0, destinationArray, 0, _bufferedLength);
				_receiveBuffer = destinationArray;
			}
			while (_bufferedLength < count)
			{
				int received;
				if (_throttle != null)
				{
					received = _throttle.ThrottledReceive(_receiveBuffer, _bufferedLength, _receiveBuffer.Length - _bufferedLength);
				}
				else
				{
					received = _socket.Receive(_receiveBuffer, _bufferedLength, _receiveBuffer.Length - _bufferedLength, SocketFlags.None);
				}
				// A zero-byte receive means the peer closed the connection.
				if (received == 0)
				{
					throw new SftpException("The server has closed the connection.", SftpExceptionStatus.ConnectionClosed);
				}
				_lastActivityTick = Environment.TickCount;
				_bufferedLength += received;
			}
		}

		/// <summary>
		/// Big-endian, as SFTP encodes integers; e.g. bytes 00 00 01 02 give 258.
		/// </summary>
		public static uint ReadUInt32(byte[] buffer, int offset)
		{
			uint value = ((uint)buffer[offset] << 24) + ((uint)buffer[offset + 1] << 16) + ((uint)buffer[offset + 2] << 8) + (uint)buffer[offset + 3];
			return value;
		}

		/// <summary>
		/// Reads one packet from the front of _receiveBuffer, removes it, and returns its request
		/// id.
		/// </summary>
		private uint ReceiveMessage(out BinarySerializable message)
		{
			while (true)
			{
				EnsureBuffered(4);
				uint length = ReadUInt32(_receiveBuffer, 0);
				// The length field excludes itself and must cover at least the type byte and a
				// 4-byte id (5). The whole packet, prefix included, may not exceed
				// MaxPacketLength.
				if (length >= 5u)
				{
					int packetLength = (int)length + 4;
					if (length <= (uint)(MaxPacketLength - 4))
					{
						EnsureBuffered(packetLength);
						byte type = _receiveBuffer[4];
						uint requestId;
						// Version packets carry no request id; 0 is reported for them, and
						// NextRequestId never hands that value out.
						if (type != 2)
						{
							requestId = ReadUInt32(_receiveBuffer, 5);
						}
						else
						{
							requestId = 0u;
						}
						try
						{
							// A data reply for a pending ChunkState is written straight into that
							// chunk's stream; the early return still runs the finally below, which
							// removes the packet.
							if (type == 103)
							{
								ChunkState chunk;
								lock (_pending.SyncRoot)
								{
									chunk = _pending[requestId] as ChunkState;
								}
								if (chunk != null)
								{
									message = ProcessDataReply(chunk, _receiveBuffer, 4, packetLength - 4);
									return requestId;
								}
							}
							switch (type)
							{
								// Each parser gets the packet from its type byte on, length prefix
								// excluded.
								case 101:
									message = new SftpStatusPacket(_receiveBuffer, 4, packetLength - 4, _encoding);
									break;
								case 102:
									message = new SftpHandlePacket(_receiveBuffer, 4, packetLength - 4, _encoding);
									break;
								case 103:
									message = new SftpDataPacket(_receiveBuffer, 4, packetLength - 4, _encoding);
									break;
								case 104:
									message = new NameReply(_receiveBuffer, 4, packetLength - 4, _encoding, _version.Version, _forceUtf8);
									break;
								case 105:
									message = new AttributesReply(_receiveBuffer, 4, packetLength - 4, _encoding, _version.Version);
									break;
								case 2:
									message = new SftpVersionPacket(_receiveBuffer, 4, packetLength - 4, _encoding);
									break;
								default:
									throw new SftpException(string.Format(CultureInfo.InvariantCulture, "Unsupported reply {0} was received.", new object[]
									{
										type
									}), SftpExceptionStatus.ServerProtocolViolation);
							}
						}
						finally
						{
							// Runs on success and on failure alike, so a packet that fails to
							// parse is still dropped and any following bytes move to the front.
							_bufferedLength -= packetLength;
							Array.Copy(_receiveBuffer, packetLength, _receiveBuffer, 0, _bufferedLength);
						}
						return requestId;
					}
				}
				// After the handshake a bad length is fatal. Before it, whatever is buffered is
				// logged and discarded and reading starts over, so bytes that do not form a valid
				// packet ahead of the version reply are skipped.
				if (_version != null)
				{
					throw new SftpException(string.Format("Message with invalid length {0} was received.", length), SftpExceptionStatus.ServerProtocolViolation);
				}
				_client.WriteLog(LogLevel.Info, "Info", "Received invalid SFTP data, ignoring {0} bytes.", new object[]
				{
					_bufferedLength
				});
				_bufferedLength = 0;
			}
		}

		/// <summary>
		/// Works on the packet from its type byte on: 1 type byte and 4 id bytes, then a 4-byte
		/// data length, then the data. Fewer than 9 bytes means the header is incomplete. Data
		/// longer than 65536 bytes, or longer than what remains in the packet, is rejected.
		/// </summary>
		private BinarySerializable ProcessDataReply(ChunkState chunk, byte[] buffer, int offset, int count)
		{
			if (count < 9)
			{
				throw new InvalidOperationException("Not enough data.");
			}
			offset += 5;
			count -= 5;
			int length = (int)SftpChannel.ReadUInt32(buffer, offset);
			offset += 4;
			count -= 4;
			if (length > 65536 || length < 0)
			{
				throw new InvalidOperationException("Data too long.");
			}
			if (length > count)
			{
				throw new InvalidOperationException("Not enough data.");
			}
			try
			{
				StreamState state = chunk.State;
				if (!state.IsDisposed)
				{
					Stream stream = state.BaseStream;
					// With LeaveOpen set, every LF not preceded by CR is written as CR LF.
					// CurrentIndex keeps the previous byte across calls, so a CR that ends one
					// chunk followed by an LF that starts the next is not doubled. Example: "a\nb"
					// is written as "a\r\nb".
					if (state.LeaveOpen)
					{
						int start = offset;
						for (int i = 0; i < length; i++)
						{
							int position = i + offset;
							if (buffer[position] == 10 && state.CurrentIndex != 13)
							{
								stream.Write(buffer, start, position - start);
								stream.WriteByte(13);
								stream.WriteByte(10);
								start = position + 1;
							}
							state.CurrentIndex = (int)buffer[position];
						}
						stream.Write(buffer, start, length + offset - start);
					}
					else
					{
						stream.Write(buffer, offset, length);
					}
					// A chunk whose length differs from its requested Size marks the state
					// disposed, so data of later chunks for that state is no longer written.
					if (chunk.Size != length)
					{
						state.IsDisposed = true;
					}
				}
			}
			catch (Exception ex)
			{
				chunk.Error = ex;
			}
			// Only the id and the byte count are returned; GetReadCount reads DataLength from
			// this.
			return new SftpDataPacket(chunk.Checksum, length);
		}
	}
}
