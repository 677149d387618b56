/*
 * Presents an SSH channel as a System.IO.Stream. Bytes written to the stream go straight to the
 * channel's Write, and bytes the channel sends through ISshStream.Send land in whatever read is
 * pending. PendingRead is the single reusable IAsyncResult behind every read, so only one read may
 * be outstanding. A read completes after one Send, and closing signals it so a blocked reader
 * wakes.
 */
using System;


namespace AlsaVia.Net.Servers.Core
{
	using AlsaVia.Net.Protocols.Ssh;

	internal class ChannelStream : System.IO.Stream, ISshStream
	{
		private readonly ISshChannel channel;
		private readonly String name;
		private Boolean closed;
		private PendingRead pendingRead;

		// constructors & destructor

		public ChannelStream(ISshChannel session, String channelName)
		{
			this.channel = session;
			this.name = channelName ?? "";
			this.pendingRead = new PendingRead();
		}

		Int32 ISshStream.SessionId
		{
			get { return (0); }
		}

		Int32 ISshStream.ChannelId
		{
			get { return (0); }
		}

		Boolean ISshStream.IsClosed
		{
			get { return closed; }
		}
		
		// other methods

		int ISshStream.Send(byte[] data, int offset, int count)
		{
			if (closed)
				throw new InvalidOperationException("Unable to send data over a closed channel.");
			// Returns how many bytes the current read took, or 0 when no read is posted, so the
			// sender must retry the rest.
			return pendingRead.CopyData(data, offset, count);
		}
		
		void ISshStream.AdjustWindow()
		{
		}

		void ISshStream.SendExitStatusAndClose(int? exitStatus)
		{
			MarkClosed();
		}

		void ISshStream.SendEof()
		{
			MarkClosed();
		}

		/// <summary>
		/// Closes the channel first, then wakes any blocked reader and closes the base stream.
		/// </summary>
		public override void Close()
		{
			channel.Close();
			MarkClosed();
		}

		private void MarkClosed()
		{
			this.closed = true;
			((System.Threading.EventWaitHandle)((IAsyncResult)pendingRead).AsyncWaitHandle).Set();
			base.Close();
		}

		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, Object state)
		{
			pendingRead.Begin(buffer, offset, count, callback, state);
			return (pendingRead);
		}

		public override Int32 EndRead(IAsyncResult asyncResult)
		{
			if ((Object)asyncResult != (Object)pendingRead)
				throw new InvalidOperationException("Invalid asynchronous request.");
			return (pendingRead.End());
		}

		/// <summary>
		/// Blocks until one Send fills the read or the stream closes.
		/// </summary>
		public override Int32 Read(byte[] buffer, int offset, int count)
		{
			BeginRead(buffer, offset, count, null, null);
			return (EndRead(pendingRead));
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			channel.Write(buffer, offset, count);
		}

		String ISshStream.Name
		{
			get { return (name); }
		}

		// public properties

		public override Boolean CanRead
		{
			get { return (true); }
		}

		public override Boolean CanSeek
		{
			get { return (false); }
		}

		public override Boolean CanWrite
		{
			get { return (true); }
		}

		public override void Flush()
		{
		}

		public override Int64 Length
		{
			get { throw (new NotSupportedException()); }
		}

		public override Int64 Position
		{
			get { throw (new NotSupportedException()); }
			set { throw (new NotSupportedException()); }
		}

		public override Int64 Seek(Int64 offset, System.IO.SeekOrigin origin)
		{
			throw (new NotSupportedException());
		}

		public override void SetLength(Int64 value)
		{
			throw (new NotSupportedException());
		}
	}

	/// <summary>
	/// Serves one read at a time: Begin arms it, CopyData fills and signals it, End waits and
	/// rearms it. ended starts true so the first Begin is allowed.
	/// </summary>
	internal class PendingRead : IAsyncResult
	{
		private readonly Object syncRoot;
		private readonly System.Threading.ManualResetEvent completedEvent;
		private Byte[] buffer;
		private Int32 offset;
		private Int32 count;
		private Int32 bytesRead;
		private Object state;
		private AsyncCallback callback;
		private Boolean ended;
		private Boolean waiting;

		public PendingRead()
		{
			this.ended = true;
			this.syncRoot = new Object();
			this.completedEvent = new System.Threading.ManualResetEvent(false);
		}

		public void Begin(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state)
		{
			lock (this.syncRoot)
			{
				if (!this.ended)
					throw (new InvalidOperationException("Another read operation is pending."));
				this.completedEvent.Reset();
				this.ended = false;
				this.buffer = buffer;
				this.offset = offset;
				this.count = count;
				this.bytesRead = 0;
				this.callback = callback;
				this.state = state;
				this.waiting = true;
			}
		}

		/// <summary>
		/// Copies at most what the reader asked for and completes the read after a single delivery.
		/// For example, a 4096-byte read and a 10000-byte send copy 4096 and return 4096, leaving
		/// 5904 bytes for the sender to resend.
		/// </summary>
		public Int32 CopyData(Byte[] data, Int32 dataOffset, Int32 dataCount)
		{
			lock (this.syncRoot)
				if (!this.waiting)
					return 0;

			Int32 cnt = Math.Min(this.count, dataCount);
			Array.Copy(data, dataOffset, this.buffer, this.offset, cnt);
			this.offset += cnt;
			this.count -= cnt;
			this.bytesRead += cnt;
			this.waiting = false;
			this.completedEvent.Set();

			// The callback runs on the sending thread before Send returns.
			if (this.callback != null)
				this.callback(this);

			return (cnt);
		}

		/// <summary>
		/// Throws if called twice for one Begin; otherwise blocks until data or close.
		/// </summary>
		public Int32 End()
		{
			if (this.ended)
				throw (new InvalidOperationException("EndReceive already called."));
			this.completedEvent.WaitOne();
			this.ended = true;
			return (this.bytesRead);
		}

		Object IAsyncResult.AsyncState
		{
			get { return (this.state); }
		}

		System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle
		{
			get { return (this.completedEvent); }
		}

		Boolean IAsyncResult.CompletedSynchronously
		{
			get { return (false); }
		}

		Boolean IAsyncResult.IsCompleted
		{
			// Polls the event with a zero timeout, so it never blocks.
			get { return (this.completedEvent.WaitOne(0)); }
		}
	}
}
