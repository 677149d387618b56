/*
 * Defines the error type used across the SSH code and a channel base that splits a byte stream
 * into length-prefixed packets. Incoming bytes arrive through Write, which reads a 4-byte header,
 * copies the payload into one shared buffer and queues the packet length. A thread pool worker,
 * ProcessQueue, then hands each packet to the subclass's ProcessPacket in arrival order and
 * compacts the buffer. queueLock guards the queue and buffer bookkeeping between those two.
 * streamLock serializes calls on the attached ISshStream, including SendData and the one-time
 * close.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace AlsaVia.Net.Protocols.Ssh
{
	using AlsaVia.Net.Protocols.Ssh.Packets;

	using DisconnectReason = AlsaVia.Net.Protocols.Ssh.Packets.DisconnectReason;
	
	/// <summary>
	/// Carries an SSH disconnect reason, plus flags telling whether the error ends the session and
	/// whether it came from the peer.
	/// </summary>
	internal class SshException : System.Exception
	{
		private readonly Boolean fatal;
		private readonly Boolean remote;
		private readonly DisconnectReason reason;

		// constructors & destructor

		public SshException(SshException inner)
			: this(inner.fatal, inner.reason, inner.Message, inner)
		{
		}

		public SshException(Boolean fatal, DisconnectReason reason, String message)
			: this(fatal, reason, message, null)
		{
		}

		/// <summary>
		/// Only this overload sets the remote flag; every other overload leaves it false.
		/// </summary>
		public SshException(Boolean fatal, Boolean remote, DisconnectReason reason, String message)
			: this(fatal, reason, message, null)
		{
			this.remote = remote;
		}

		public SshException(Boolean fatal, DisconnectReason reason, String message, System.Exception innerException)
			: base(message, innerException)
		{
			this.fatal = fatal;
			this.reason = reason;
		}

		// public properties

		public Boolean IsFatal
		{
			get { return (fatal); }
		}

		public Boolean IsRemote
		{
			get { return (remote); }
		}

		public DisconnectReason Reason
		{
			get { return (reason); }
		}

	}
}


namespace AlsaVia.Net.Protocols
{
	using AlsaVia.Net.Protocols.Ssh;

	/// <summary>
	/// Raised for malformed framing, a packet completed after close, or a send timeout in the
	/// channel below.
	/// </summary>
	internal class PacketException : Exception
	{
		public PacketException(string message)
			: base(message)
		{
		}
	}
	
	internal abstract class BufferedChannelBase : ISshChannel
	{
		/// <summary>
		/// Sets both the receive buffer's starting size and the largest packet accepted; WindowSize
		/// reports how much of it is still free.
		/// </summary>
		private const Int32 BufferSize = 131072;
		private readonly Byte[] lengthHeader;
		private Int32 headerOffset;
		private Int32 packetLength;
		/// <summary>
		/// Counts payload bytes still missing for the current packet; while it is zero, Write is
		/// reading a header.
		/// </summary>
		private Int32 remainingPacketBytes;
		private readonly global::FileSystem.ByteBuffer buffer;
		/// <summary>
		/// Marks the end of valid data in buffer, where received packets lie back to back from the
		/// start.
		/// </summary>
		private Int32 bufferedBytes;
		private readonly Object queueLock;
		private readonly Object streamLock;
		private readonly Queue<Int32> packetQueue;
		private volatile Boolean closing;
		/// <summary>
		/// True while a worker is scheduled or running, so Write starts at most one worker at a
		/// time.
		/// </summary>
		private volatile Boolean processing;
		private volatile Boolean open;

		private readonly String name;
		private ISshStream stream;

		// constructors & destructor

		public BufferedChannelBase(String name)
		{
			this.name = name;
			this.lengthHeader = new Byte[4];
			this.buffer = new global::FileSystem.ByteBuffer(new Byte[BufferSize]);
			this.buffer.Length = 0;
			this.queueLock = new Object();
			this.streamLock = new Object();
			this.packetQueue = new Queue<Int32>();
		}

		// protected metods

		protected abstract Boolean ProcessPacket(global::FileSystem.ByteBuffer packet);

		protected virtual void OnOpen(ISshStream sshChannel)
		{
		}

		protected virtual void OnClose()
		{
		}

		protected virtual void OnError(Exception exception)
		{
		}

		// public properties

		public Boolean IsClosing
		{
			get { return (closing); }
		}

		public Boolean IsOpen
		{
			get { return open; }
		}

		String ISshChannel.WorkingDirectory
		{
			get { return (this.name); }
		}

		Int32 ISshChannel.WindowSize
		{
			// Shrinks as packets are buffered and grows back only when ProcessQueue compacts the
			// buffer. For example, with 100000 bytes buffered the window is 31072.
			get { return (BufferSize - bufferedBytes); }
		}

		// other methods

		void ISshChannel.RequestPty(String terminal, int columns, int rows)
		{
		}

		void ISshChannel.Attach(ISshStream stream, string subsystem)
		{
			this.stream = stream;
		}

		void ISshChannel.Start()
		{
			// OnOpen runs before IsOpen turns true, so subclasses see IsOpen as false during it.
			OnOpen(this.stream);
			this.open = true;
		}

		/// <summary>
		/// Drains packetQueue; buffer.Position marks the start of the next unprocessed packet.
		/// </summary>
		void ProcessQueue(Object state)
		{
			try
			{
				while (true)
				{
					Int32 dataLength;
					lock (this.queueLock)
					{
						Int32 cnt = this.packetQueue.Count;
						if (cnt == 0) {
							this.processing = false;
							return;
						}
						dataLength = this.packetQueue.Dequeue();
					}
					// Narrows the view to exactly one packet. For example, Position 300 and a
					// length of 200 give Length 500, so ProcessPacket sees bytes 300 to 499.
					this.buffer.Length = this.buffer.Position + dataLength;
					Boolean res = ProcessPacket(this.buffer);
					// Moves past the packet however much ProcessPacket read, so the next packet
					// starts at the right offset.
					Int32 cnt2 = this.buffer.Position = this.buffer.Length;
					if (!res)
						break;
					lock (this.queueLock)
					{
						Byte[] lastPacket = this.buffer.GetBuffer();
						// While more packets wait and fewer than 65536 bytes have been consumed,
						// it keeps going and defers moving any data.
						if (this.packetQueue.Count > 0 && cnt2 < 65536)
							continue;
						// Shifts the bytes of later packets to the front, then resets the view and
						// reopens the window through AdjustWindow.
						Int32 remainingBytes = this.bufferedBytes - cnt2;
						if (remainingBytes > 0) {
							Array.Copy(lastPacket, cnt2, lastPacket, 0, remainingBytes);
							this.bufferedBytes = remainingBytes;
						}
						else {
							this.bufferedBytes = 0;
						}
						this.buffer.Position = 0;
						this.buffer.Length = 0;
						lock (this.streamLock)
						{
							this.stream.AdjustWindow();
						}
					}
				}
				CloseStream();
			}
			catch (Exception ex)
			{
				OnError(ex);
				lock (this.queueLock)
				{
					this.processing = false;
				}
				CloseStream();
			}
		}

		/// <summary>
		/// Payload bytes are copied under queueLock so the worker sees consistent counters. Headers
		/// and payloads may be split across calls. For example, 10 bytes of 00 00 00 03, three
		/// payload bytes and three more header bytes give a length of 3. The payload is queued, and
		/// the last three bytes wait in lengthHeader for the next call.
		/// </summary>
		void ISshChannel.Write(Byte[] data, Int32 offset, Int32 count)
		{
			AlsaVia.AssemblyVersionHelper.ValidateBufferArguments(data, offset, count);
			try
			{
				while (count > 0)
				{ 
					// This branch always ends in continue, so the header code below runs only
					// between packets.
					if (this.remainingPacketBytes > 0) {
						Int32 chunk = Math.Min(this.remainingPacketBytes, count);
						lock (this.queueLock)
						{
							if (this.buffer.Length - this.bufferedBytes < chunk)
								this.buffer.EnsureCapacity(this.bufferedBytes + chunk + 16384);
							Array.Copy(data, offset, this.buffer.GetBuffer(), this.bufferedBytes, chunk);
							this.bufferedBytes += chunk;
							offset += chunk;
							count -= chunk;
							this.remainingPacketBytes -= chunk;
							if (this.remainingPacketBytes == 0) {
								if (this.closing)
									throw new PacketException("Channel closed.");
								// Once the packet's last byte is buffered, its length is queued
								// and a worker is scheduled if none is active.
								this.packetQueue.Enqueue(this.packetLength);
								if (!this.processing) {
									this.processing = true;
									System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(this.ProcessQueue));
								}
							}
							continue;
						}
					}
					Int32 cnt = Math.Min(count, 4 - this.headerOffset);	
					Array.Copy(data, offset, this.lengthHeader, this.headerOffset, cnt);
					this.headerOffset += cnt;
					offset += cnt;
					count -= cnt;
					if (this.headerOffset == 4) {
						if (this.lengthHeader[0] != 0)
							throw new PacketException("Invalid packet.");
						// With the first byte zero, the length fits in 24 bits. For example, 00 00
						// 01 00 gives 256, while 00 02 00 01 gives 131073, which is over
						// BufferSize and rejected.
						this.packetLength = (this.lengthHeader[1] << 16) + (this.lengthHeader[2] << 8) + this.lengthHeader[3];
						this.remainingPacketBytes = this.packetLength;
						if (this.packetLength < 1)
							throw new PacketException("Undersized packet.");
						if (this.packetLength > BufferSize)
							throw new PacketException("Oversized packet.");
						this.headerOffset = 0;
					}
				}
			}
			catch (Exception ex)
			{
				// Any framing or copy error is reported and the whole channel closed; the rest of
				// this call's input is dropped.
				OnError(ex);
				CloseChannel();
			}
		}

		/// <summary>
		/// The closing flag, set under streamLock, lets SendExitStatusAndClose run at most once;
		/// failures there go only to OnError.
		/// </summary>
		private void CloseStream()
		{
			lock (streamLock)
			{
				if (closing)
					return;
				this.closing = true;
				try
				{
					stream.SendExitStatusAndClose(null);
				}
				catch (Exception ex)
				{
					OnError(ex);
				}
			}
		}

		/// <summary>
		/// OnClose runs on every call, even when the stream was already closed.
		/// </summary>
		private void CloseChannel()
		{
			CloseStream();
			OnClose();
		}

		void ISshChannel.SendEof()
		{
			CloseChannel();
		}

		void ISshChannel.Close()
		{
			CloseChannel();
		}

		/// <summary>
		/// Keeps sending the remaining slice, pausing 1 ms after each partial send, until the
		/// stream accepts all of it. It returns silently once the channel is closing and throws
		/// after about 180 seconds of retries. The TickCount subtraction stays correct across
		/// wraparound.
		/// </summary>
		protected void SendData(Byte[] data, int offset, int count)
		{
			int tickCount = Environment.TickCount;
			while (true)
			{
				lock (streamLock)
				{
					if (this.closing)
						return;
					int sendedBytes = this.stream.Send(data, offset, count);
					if (sendedBytes == count)
						break;
					offset += sendedBytes;
					count -= sendedBytes;
				}
				if (Environment.TickCount - tickCount > 180000)
					throw new PacketException("Timed out while sending data.");
				System.Threading.Thread.Sleep(1);
			}
		}
	}
}
