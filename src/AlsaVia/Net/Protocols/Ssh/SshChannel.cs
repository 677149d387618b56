using AlsaVia.Net.Protocols.Ssh.Packets;

namespace AlsaVia.Net.Protocols.Ssh;

using System;
using SshPacket = AlsaVia.Net.Protocols.Ssh.Packets.SshPacket;
using System.Collections.Generic;

using global::FileSystem;

/// <summary>SSH Channel</summary>
internal partial class SshChannel : ISshStream, IChannel
{
	#region -- enum PendingRequest ----------------------------------------

	private enum PendingRequest
	{
		None,
		Success
	} // enum PendingRequest

	#endregion

	#region -- Data --

	private object lockObject = new object();

	private SshSession session;
	private readonly SshConnectionService service;
	private readonly DateTime openedAt;

	private readonly ChannelMessage message;

	/// <summary>Local channel ID</summary>
	private readonly int localChannelId;
	private readonly uint maxPacketSize;
	/// <summary>Remote channel ID</summary>
	private readonly int remoteChannelId;
	/// <summary>Local window size</summary>
	private long localWindowSize;
	/// <summary>Remote window size</summary>
	private long remoteWindowSize;

	/// <summary>Received data</summary>
	private long receivedBytes;
	/// <summary>Sent data</summary>
	private long sentBytes;

	private ChannelState state;

	/// <summary>Request packet types, which were sent, but no answer packet has been received, yet.</summary>
	private Queue<PendingRequest> pendingRequests;

	/// <summary>TERM Environment variable (for "pty-req" subsystem)</summary>
	private string terminalType;
	/// <summary>char columns (for "pty-req" subsystem)</summary>
	private int columns;
	/// <summary>char rows (for "pty-req" subsystem)</summary>
	private int rows;

	private ISshChannel subsystem;

	#endregion

	#region -- Ctor/Dtor ----------------------------------------------

	/// <summary>Initializes a new <see cref="SshChannel"/> object.</summary>
	/// <param name="session">SSH Connection.</param>
	/// <param name="service">SSH Service.</param>
	/// <param name="openPacket">Channel open request.</param>
	/// <param name="confirmationPacket">Channel open confirmation.</param>
	/// <param name="isClient">If <c>true</c> then we are the channel client. If <c>false</c> we are the channel server.</param>
	internal SshChannel(SshSession session, SshConnectionService service, ChannelOpenPacket openPacket, ChannelOpenConfirmationPacket confirmationPacket, bool isClient)
	{
		openedAt = DateTime.Now.ToUniversalTime();

		if (isClient)
		{
			// We are the channel client. Therefore use the remote channel ID from the confirmation packet.
			remoteChannelId = confirmationPacket.SenderChannel;
			remoteWindowSize = confirmationPacket.WindowSize;
			// Use the local channel ID from the request packet.
			localChannelId = openPacket.SenderChannel;
			localWindowSize = openPacket.WindowSize;

			// Clamps the peer's maximum packet size to the range 256..32768; e.g. 100 becomes 256
			// and 65536 becomes 32768.
			maxPacketSize = Math.Min(32768u, Math.Max(confirmationPacket.MaxPacketSize, 256u));
		}
		else
		{
			// We are the channel server. Therefore use the remote channel ID from the request packet.
			remoteChannelId = openPacket.SenderChannel;
			remoteWindowSize = openPacket.WindowSize;
			// Use the local channel ID from the confirmation packet.
			localChannelId = confirmationPacket.SenderChannel;
			localWindowSize = confirmationPacket.WindowSize;

			maxPacketSize = Math.Min(32768u, Math.Max(openPacket.MaxPacketSize, 256u));
		}

		// Build known packets
		message = new ChannelMessage(remoteChannelId);

		this.session = session;
		this.service = service;

		pendingRequests = new Queue<PendingRequest>();
	} // ctor

	#endregion

	#region -- Properties ---------------------------------------------

	/// <summary>Channel number (Identifier)</summary>
	public int LocalChannelId => localChannelId;
	/// <summary>Remote Channel number (Peers identifier)</summary>
	public int RemoteChannelId => remoteChannelId;

	bool ISshStream.IsClosed => (state & ChannelState.ReceiveClose) == ChannelState.ReceiveClose;
	int ISshStream.SessionId => session.Id;
	int ISshStream.ChannelId => localChannelId;
	string IChannel.SubsystemName => subsystem == null ? "none" : subsystem.WorkingDirectory;
	ISshChannel IChannel.Subsystem => subsystem;
	DateTime IChannel.OpenedAtUtc => openedAt;
	long IChannel.ReceivedBytes => receivedBytes;
	long IChannel.SentBytes => sentBytes;
	string ISshStream.Name => session.Name;

	#endregion

	#region -- Exit -------------------------------------------------------

	/// <summary>Sends the exit-status request (if given), then the channel close.</summary>
	public void SendExitStatusAndClose(int? exitCode)
	{
		lock (lockObject)
		{
			// The close is sent at most once; later calls do nothing.
			if ((state & ChannelState.SendClose) == ChannelState.SendClose) // Already sent close?
				return;

			if ((state & ChannelState.Closed) == ChannelState.Closed)
				return;

			state |= ChannelState.SendClose;

			// The exit-status request must precede the close message.
			if (exitCode != null)
				SendPacket(new ChannelRequestPacket("exit-status", exitCode.Value));
			SendMessage(MessageType.ChannelClose);
		}
	} // proc SendExitStatusAndClose

	#endregion

	#region -- Close ------------------------------------------------------

	/// <summary>Sends the end of file; no data is written after it.</summary>
	public void SendEof()
	{
		lock (lockObject)
		{
			// The end of file is sent at most once and never after the channel was aborted.
			if ((state & ChannelState.SendEndOfFile) == ChannelState.SendEndOfFile) // Already sent EOF
				return;

			if ((state & ChannelState.Closed) == ChannelState.Closed)
				return;

			state |= ChannelState.SendEndOfFile;
			SendMessage(MessageType.ChannelEof);
		}
	} // proc SendEof

	#endregion

	#region -- Write ------------------------------------------------------

	public int WriteData(int dataType, byte[] buffer, int offset, int count)
	{
		AssemblyVersionHelper.ValidateBufferArguments(buffer, offset, count); // Check input buffer
		var isw = 0;
		while (count > 0)
		{
			int num;
			lock (lockObject)
			{
				// A closed channel reports everything as written, so writers stop without an
				// exception.
				if ((state & ChannelState.Closed) == ChannelState.Closed) // Channel is closed
					return isw + count;
				// Sending needs Receive set and SendEndOfFile clear; after the end of file was sent, no more
				// data may follow.
				if ((state & (ChannelState.Receive | ChannelState.SendEndOfFile)) != ChannelState.Receive) // Receive flag is missing or EOF was sent
					throw new SshException(false, DisconnectReason.ByApplication, "Data cannot be sent in the current channel state.");

				// With an empty remote window, only the bytes sent so far are returned; the caller
				// must retry once the window is enlarged.
				if (remoteWindowSize == 0) // No window space on remote site.
					return isw;

				// Each chunk is bounded by the peer's maximum packet, by the bytes left and by the
				// remote window; e.g. count 50000, maximum 32768 and window 40000 give 32768,
				// then 7232.
				num = (int)Math.Min(Math.Min(maxPacketSize, count), remoteWindowSize);
			}

			// The shared message object is filled and sent under its own lock, so two writers
			// cannot interleave SetData and SendPacket.
			lock (message)
			{
				message.SetData(dataType, buffer, offset, num);
				session.SendPacket(message);
				// The window is reduced only after the packet was handed to the session.
				System.Threading.Interlocked.Add(ref remoteWindowSize, -num);
			}

			isw += num;
			sentBytes += num;
			offset += num;
			count -= num;
		}
		return isw;
	} // func WriteData


	public int Send(byte[] buffer, int offset, int count)
		=> WriteData(-1, buffer, offset, count);

	/// <summary>Build simple message</summary>
	/// <param name="type"></param>
	private void SendMessage(MessageType type)
	{
		lock (message)
		{
			message.SetType(type);
			session.SendPacket(message);
		} // lock message
	} // proc SendMessage

	/// <summary>Send packet</summary>
	/// <param name="packet"></param>
	private void SendPacket(SshPacket packet)
	{
		lock (message)
		{
			message.SetPacket(packet);
			session.SendPacket(message);
		} // lock message
	} // proc SendPacket

	/// <summary>Writes received data to the subsystem and adjusts the local window size.</summary>
	/// <param name="buffer"></param>
	/// <param name="offset"></param>
	/// <param name="count"></param>
	private void WriteToSubsystem(byte[] buffer, int offset, int count)
	{
		// Write in subsystem, may causes an change in the local window size
		subsystem.Write(buffer, offset, count);
		AdjustWindow(); // If window space is to small, send window size message
	}//proc WriteToSubsystem

	/// <summary>Adjust local window size after reading data from subsystem</summary>
	public void AdjustWindow()
	{
		lock (lockObject)
		{
			uint adjustment;
			var length = subsystem.WindowSize;
			// A window adjust is sent only when the free local window drops below half the
			// subsystem's size; e.g. size 65536 and window 20000 send an adjust of 45536 and reset
			// the window to 65536.
			if (length >= localWindowSize &&
				localWindowSize < length / 2) // Free window size is smaller than remote write size
			{
				// The difference is non-negative because length >= localWindowSize was checked
				// above.
				adjustment = (uint)(length - localWindowSize);
				localWindowSize = length;
			} // if
			else
				adjustment = 0;

			if (adjustment > 0)
				SendPacket(new WindowAdjustPacket(adjustment));
		} // lock lockObject
	} // proc AdjustWindow

	#endregion

	#region -- RequestSubsystem -------------------------------------------

	/// <summary>Fixed subsystem</summary>
	/// <param name="newSubsystem"></param>
	/// <param name="command"></param>
	void IChannel.RequestSubsystem(ISshChannel newSubsystem, string command)
	{
		lock (lockObject)
		{
			// A subsystem may only be requested on a fresh channel whose state has no flags set.
			if (state != 0)
				throw new SshException(true, DisconnectReason.ByApplication, "Subsystem cannot be requested in the current state.");
			if (subsystem != null)
				throw new SshException(true, DisconnectReason.ByApplication, "Subsystem was already requested.");
			// Fix subsystem
			subsystem = newSubsystem;
		}

		// Sign on to subsystem
		subsystem.RequestPty(terminalType,// $TERM-Environment variable
			columns/* $COLUMNS-env */, rows/* $LINES-env */);

		// Determinate type
		string type;
		// A null, "exec" or "shell" name attaches the command directly; any other name is sent as
		// a named subsystem with the name as argument.
		switch (newSubsystem.WorkingDirectory)
		{
			case null:
			case "exec":
			case "shell":
				subsystem.Attach(this, command);
				// A shell is requested when no command is given, otherwise an exec.
				type = command == null ? "shell" : "exec";
				break;
			default:
				subsystem.Attach(this, null);
				command = newSubsystem.WorkingDirectory;
				type = "subsystem";
				break;
		}

		// Send subsystem update
		lock (lockObject)
		{
			var packet = new ChannelRequestPacket(type, command);
			SendPacket(packet);
			// The queued entry pairs the next success or failure reply with this request.
			pendingRequests.Enqueue(PendingRequest.Success);
		}
	} // proc RequestSubsystem

	#endregion

	#region -- BeginSubsystem ---------------------------------------------

	/// <summary>Calls begin subsystem.</summary>
	/// <param name="name">Serverside service name to call</param>
	/// <param name="command">Serverside service subpath</param>
	/// <param name="wantReply">reply with failure/success</param>
	/// <returns>true/false bool</returns>
	private bool BeginSubsystem(string name, string command, bool wantReply)
	{
		// The check and the assignment below are not under one lock, so the guard covers a started
		// channel but not two parallel starts.
		lock (lockObject) // We can not start a subsystem twice.
		{
			if (state != 0 || subsystem != null)
				return false;
		}

		try
		{
			// A null result or a thrown exception both make the request fail, so the caller sends
			// a failure reply.
			subsystem = service.CreateSubsystem(name, command);
			if (subsystem == null) return false;
			subsystem.RequestPty(terminalType, columns, rows);
			subsystem.Attach(this, command);
		}
		catch (Exception ex)
		{
			session.LogFormat(LogLevel.Error, "Error while initializing subsystem ({0}, {1}): {2}", name, command, ex);
			return false;
		}

		lock (lockObject)
		{
			// Set state
			state |= ChannelState.Receive;

			// Confirm subsystem state and open it
			subsystem.Start();
			// Start runs before AdjustWindow so the first window adjust uses the window size the
			// started subsystem reports.
			AdjustWindow(); // Send first window size

			// Send answer
			if (wantReply)
				SendMessage(MessageType.ChannelSuccess);
		}//lockObject

		return true;
	} // proc BeginSubsystem

	#endregion

	#region -- StartSubsystem ---------------------------------------------

	internal bool StartSubsystem(ISshChannel subsystem)
	{
		if (subsystem == null)
			throw new ArgumentNullException(nameof(subsystem));

		lock (lockObject) // We can not start a subsystem twice.
		{
			// Returns false instead of throwing when the channel already has a subsystem or a
			// state.
			if (state != 0 || this.subsystem != null)
				return false;
		}

		// Fix subsystem
		this.subsystem = subsystem;
		lock (lockObject)
		{
			// Set state
			state |= ChannelState.Receive;

			// Confirm subsystem state and open it
			this.subsystem.Start();
			AdjustWindow(); // Send first window size
		}//lockObject

		return true;
	} // proc StartSubsystem

	#endregion

	#region -- HandlePacket -----------------------------------------------

	/// <summary>Handles a message that arrived for this channel.</summary>
	/// <param name="type">Message type.</param>
	/// <param name="buffer">Message data.</param>
	internal void HandlePacket(MessageType type, ByteBuffer buffer)
	{
		// Any packet after Abort is a protocol error.
		if ((state & ChannelState.Closed) == ChannelState.Closed) // Channel is closed.
			throw new SshException(true, DisconnectReason.ByApplication, "Received packet in an unsuitable channel state.");

		switch (type)
		{
			#region -- Input -------------------------------------

			case MessageType.ChannelData:
			case MessageType.ChannelExtendedData:
				if (type == MessageType.ChannelExtendedData)
					buffer.ReadInt32(); // Skip DataTypeCode

				var length = (int)buffer.ReadInt32();
				// Zero-length data is accepted and leaves windows and counters unchanged.
				if (length == 0) // Size of the data is zero
					break;

				// Check local window size
				lock (lockObject)
				{
					// Data is accepted only while receiving and before end-of-data.
					if ((state & (ChannelState.Receive | ChannelState.ReceiveEndOfFile)) != ChannelState.Receive) // Not receiving or EOF received
						throw new SshException(true, DisconnectReason.ProtocolError, "Received data in an unsuitable channel state.");
					// Data larger than the remaining local window violates flow control and ends
					// the connection.
					if (length > localWindowSize)
						throw new SshException(true, DisconnectReason.ProtocolError, "Received too much data, exceeding the local window size.");

					localWindowSize -= length;
					receivedBytes += length;
				}

				// Send data
				WriteToSubsystem(buffer.GetBuffer(), buffer.Position, length);
				// The buffer position is moved past the data only after the subsystem consumed it.
				buffer.Skip(length);
				break;

			case MessageType.ChannelWindowAdjust:
				var offset = buffer.ReadUInt32();
				System.Threading.Interlocked.Add(ref remoteWindowSize, offset);
				// The remote window must fit in 32 bits; it is held as long so the sum can be
				// checked before it wraps.
				if (remoteWindowSize > 0xffffffff)
					throw new SshException(true, DisconnectReason.ProtocolError, "Remote window size overflow.");

				break;

			case MessageType.ChannelEof:
				lock (lockObject)
				{
					// A second end-of-data is rejected.
					if ((state & ChannelState.ReceiveEndOfFile) == ChannelState.ReceiveEndOfFile)
						throw new SshException(true, DisconnectReason.ProtocolError, "Received EOF in an unsuitable channel state.");
					state |= ChannelState.ReceiveEndOfFile;
					if (subsystem == null)
					{
						// Without a subsystem, the end-of-data is echoed straight back.
						SendExitStatusAndClose(null);
						break;
					}
				}
				subsystem.SendEof();
				break;

			case MessageType.ChannelClose:
				lock (lockObject)
				{
					if ((state & ChannelState.ReceiveClose) == ChannelState.ReceiveClose)
						throw new SshException(true, DisconnectReason.ProtocolError, "Received EOF in an unsuitable channel state.");
					state |= ChannelState.ReceiveClose;
					if (subsystem == null)
						break;
				}
				subsystem.Close();
				break;

			#endregion > Input --

			#region -- Requests ----------------------------------------

			case MessageType.ChannelRequest:
				var request = new ChannelRequestPacket(buffer);
				switch (request.RequestType)
				{
					case "shell":
						if (BeginSubsystem(null, null, request.WantReply))
							return;
						break;

					case "exec":
						if (BeginSubsystem(null, request.Argument, request.WantReply))
							return;
						break;

					case "subsystem":
						if (BeginSubsystem(request.Argument, null, request.WantReply))
							return;
						break;

					// Terminal settings are only stored before a subsystem starts, so the started
					// subsystem receives them via RequestPty.
					case "pty-req":
						// Skip call if channel was opened directly without request another subsystem.
						if (subsystem == null)
						{
							terminalType = request.Argument;
							columns = request.Width;
							rows = request.Height;
							if (request.WantReply)
								SendMessage(MessageType.ChannelSuccess);
							return;
						}
						break;

					case "window-change":
						// Is no pty allocated, the server must ignore the request.
						if (terminalType != null)
						{
							columns = request.Width;
							rows = request.Height;
							if (subsystem != null)
								subsystem.RequestPty(terminalType, columns, rows);
							if (request.WantReply)
								SendMessage(MessageType.ChannelSuccess);
							return;
						}
						break;
				}

				// Send failure on unknown or error
				if (request.WantReply)
					SendMessage(MessageType.ChannelFailure);
				break;

			case MessageType.ChannelSuccess:
			case MessageType.ChannelFailure:
				// Confirm request
				PendingRequest nextPacketType = PendingRequest.None;
				lock (lockObject)
				{
					// Replies are matched in order with requests sent by RequestSubsystem; a reply
					// with nothing queued is a protocol error.
					if (pendingRequests.Count > 0)
						nextPacketType = pendingRequests.Dequeue();
				}
				switch (nextPacketType)
				{
					case PendingRequest.Success:
						if (type == MessageType.ChannelSuccess)
						{
							// Fix state and call subsystem out
							lock (lockObject)
								state |= ChannelState.Receive;
							subsystem.Start();
							AdjustWindow(); // Build window size
						}
						else
							subsystem.Close(); // Signal subsystem close
						break;
					default:
						throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
				}
				break;

			#endregion > Requests --

			default:
				throw new SshException(true, DisconnectReason.ProtocolError, "Unknown packet received.");
		}
	} // proc HandlePacket

	#endregion

	#region -- Abort ------------------------------------------------------

	/// <summary>Marks the channel as closed and closes the subsystem.</summary>
	internal void Abort()
	{
		lock (lockObject) // We must wait, if the state has changed, and signal the packet.
		{
			// Closed is set even when a subsystem exists, so further packets and writes are
			// refused before the subsystem closes.
			state |= ChannelState.Closed;
			if (subsystem == null) // There is no active subsystem, so it is not necessary to close them
				return;
		}

		subsystem.Close();
	} // proc Abort

	#endregion
} // class SshChannel
