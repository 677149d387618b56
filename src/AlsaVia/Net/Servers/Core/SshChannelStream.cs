/*
 * Adapts an SSH channel to both a Stream and an ISshDataChannel. Writes go straight to the
 * session's SendData, while every read path, whether synchronous, asynchronous or through Receive,
 * shares one ChannelReader that doubles as the IAsyncResult. Closing sets m_Closed and closes the
 * base stream, but only Stream.Close also closes the session.
 */
using System;
using System.IO;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Servers.Core
{
	internal class SshChannelStream : Stream, ISshDataChannel
	{
		readonly ISshChannel m_Session;
		readonly string m_Param;
		bool m_Closed;
		ChannelReader m_ReadInfo;

		public SshChannelStream(ISshChannel p_Session, string p_Param)
		{
			m_Session = p_Session;
			// A null parameter is stored as an empty string, so Param never returns null.
			m_Param = p_Param ?? "";
			m_ReadInfo = new ChannelReader();
		}

		#region Gets, Sets and Misc

		int ISshDataChannel.BytesReceived
		{
			get { return 0; }
		}

		int ISshDataChannel.BytesSent
		{
			get { return 0; }
		}

		bool ISshDataChannel.IsClosed
		{
			get { return m_Closed; }
		}

		int ISshDataChannel.Receive(byte[] p_Data, int p_Index, int p_Length)
		{
			if (m_Closed)
				throw new InvalidOperationException("Unable to send data over a closed channel.");
			return m_ReadInfo.Read(p_Data, p_Index, p_Length);
		}

		void ISshDataChannel.SendData()
		{
		}

		void ISshDataChannel.Eof(int? p_ExitCode)
		{
			CloseChannel();
		}

		void ISshDataChannel.Close()
		{
			CloseChannel();
		}

		/// <summary>
		/// Closing from the stream side also closes the session, whereas Eof and Close arriving
		/// through the channel interface only mark this stream closed.
		/// </summary>
		public override void Close()
		{
			m_Session.Close();
			CloseChannel();
		}

		void CloseChannel()
		{
			m_Closed = true;
			base.Close();
		}

		#endregion

		#region Read and write

		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			// The single reader is reinitialized on each call, so only one read can be pending,
			// and starting another replaces the first request.
			m_ReadInfo.Initialize(buffer, offset, count, callback, state);
			return m_ReadInfo;
		}

		public override int EndRead(IAsyncResult asyncResult)
		{
			if (asyncResult != m_ReadInfo)
				throw new InvalidOperationException("Invalid asynchronous request.");
			return m_ReadInfo.EndRead();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Synchronous read with no callback or state, completed through the same check that
			// EndRead applies.
			BeginRead(buffer, offset, count, null, null);
			return EndRead(m_ReadInfo);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			m_Session.SendData(buffer, offset, count);
		}

		#endregion

		string ISshDataChannel.Param {
			get { return m_Param; }
		}



		#region Stream overrides

		public override bool CanRead {
			get { return true; }
		}

		public override bool CanSeek {
			get { return false; }
		}

		public override bool CanWrite {
			get { return true; }
		}

		public override void Flush() {}

		public override long Length {
			get { throw new NotSupportedException(); }
		}

		public override long Position {
			get {
				throw new NotSupportedException();
			}
			set {
				throw new NotSupportedException();
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
