/*
 * Exposes a remote file, reached through an SftpSession and an SftpHandle, as a Stream that keeps
 * its own byte position. Reads and writes are split into requests of at most 65536 bytes, each
 * sent at the current position, which then advances. The access flags decide which operations are
 * allowed, and once NotSeekable is set, Length, Position, Seek and SetLength throw. Disposing
 * passes the handle to the session's method_6 and clears it. Each public member checks for that
 * cleared handle to reject use after dispose.
 */
using System;
using System.IO;
using AlsaVia;
namespace AlsaVia.Net
{
	internal class SftpFileStream : DisposableStreamBase
	{
		private readonly SftpSession session;

		private long position;

		/// <summary>
		/// Set to null on dispose, and ThrowIfDisposed treats null as disposed.
		/// </summary>
		private SftpHandle handle;

		private StreamAccess access;

		internal SftpFileStream(SftpSession sftp, SftpHandle handle, StreamAccess access)
		{
			if (sftp == null)
			{
				throw new ArgumentNullException("sftp");
			}
			if (handle == null)
			{
				throw new ArgumentNullException("handle");
			}
			session = sftp;
			this.handle = handle;
			this.access = access;
		}

		private void ThrowIfDisposed()
		{
			if (handle == null)
			{
				throw new ObjectDisposedException("SftpStream");
			}
		}

		/// <summary>
		/// Moves position to the Length that session.method_13 reports and adds NotSeekable, so
		/// later writes start at that offset while Position, Length, Seek and SetLength throw.
		/// </summary>
		internal void CacheLength()
		{
			position = session.method_13(handle, AttributeRequest.const_1, true, null).Length;
			access |= StreamAccess.NotSeekable;
		}

		public override bool CanRead
		{
			get
			{
				ThrowIfDisposed();
				return (access & StreamAccess.Readable) != 0;
			}
		}

		public override bool CanSeek
		{
			get
			{
				ThrowIfDisposed();
				return (access & StreamAccess.NotSeekable) == 0;
			}
		}

		public override bool CanWrite
		{
			get
			{
				ThrowIfDisposed();
				return (access & StreamAccess.Writable) != 0;
			}
		}

		public override void Flush()
		{
			ThrowIfDisposed();
		}

		public override Int64 Length
		{
			get
			{
				ThrowIfDisposed();
				if ((access & StreamAccess.NotSeekable) != 0)
				{
					throw new InvalidOperationException("Stream is not seekable.");
				}
				return session.method_13(handle, AttributeRequest.const_1, true, null).Length;
			}
		}

		public override Int64 Position
		{
			get
			{
				ThrowIfDisposed();
				if ((access & StreamAccess.NotSeekable) != 0)
				{
					throw new InvalidOperationException("Stream is not seekable.");
				}
				return position;
			}
			set
			{
				ThrowIfDisposed();
				Seek(value, SeekOrigin.Begin);
			}
		}

		public override Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
		{
			ThrowIfDisposed();
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer", "Buffer cannot be null.");
			}
			if (offset < 0)
			{
				throw Class2973.smethod_1("offset", offset, "Argument is out of range of valid values.");
			}
			if (count < 0)
			{
				throw Class2973.smethod_1("count", count, "Argument is out of range of valid values.");
			}
			if (buffer.Length - offset < count)
			{
				throw new ArgumentException("Invalid offset.");
			}
			if ((access & StreamAccess.Readable) == 0)
			{
				throw new InvalidOperationException("Stream is not readable.");
			}
			Int32 start = offset;
			while (count > 0)
			{
				// Example: a count of 150000 with full replies asks for 65536, then 65536, then
				// 18928 bytes.
				Int32 chunkSize = Math.Min(count, 65536);
				Byte[] data = session.method_7(handle, position, chunkSize, null);
				// A null reply ends the read. An empty reply ends it too, so a read that gets
				// nothing returns 0.
				if (data == null || data.Length == 0)
				{
					break;
				}
				data.CopyTo(buffer, offset);
				// Advances by the bytes actually returned, so after a short reply the next request
				// starts right after them.
				position += data.Length;
				offset += data.Length;
				count -= data.Length;
			}
			// Bytes copied, which can be fewer than the count asked for.
			return offset - start;
		}

		public override Int64 Seek(Int64 offset, SeekOrigin origin)
		{
			ThrowIfDisposed();
			if ((access & StreamAccess.NotSeekable) != 0)
			{
				throw new InvalidOperationException("Stream is not seekable.");
			}
			Int64 newPosition = 0L;
			switch (origin)
			{
			default:
				throw Class2973.smethod_1("origin", origin, "Argument is out of range of valid values.");
			case SeekOrigin.Begin:
				newPosition = offset;
				break;
			case SeekOrigin.Current:
				newPosition = position + offset;
				break;
			case SeekOrigin.End:
				// Length calls session.method_13 on each use, so every End seek queries the
				// session.
				newPosition = Length + offset;
				break;
			}
			// Positions past the end are accepted; only negative ones throw.
			if (newPosition < 0L)
			{
				throw Class2968.smethod_15("An attempt was made to move the position before the beginning of the stream.", new Object[0]);
			}
			position = newPosition;
			return position;
		}

		public override void SetLength(Int64 value)
		{
			ThrowIfDisposed();
			if ((access & StreamAccess.NotSeekable) != 0)
			{
				throw new InvalidOperationException("Stream is not seekable.");
			}
			if ((access & StreamAccess.Writable) == 0)
			{
				throw new InvalidOperationException("Stream is not writable.");
			}
			SftpAttributes sftpAttributes = new SftpAttributes();
			// The new length goes in Int64_0 and is passed with the handle to
			// session.RaiseTraversing.
			sftpAttributes.Int64_0 = value;
			session.RaiseTraversing(handle, sftpAttributes, null);
		}

		public override void Write(Byte[] buffer, Int32 offset, Int32 count)
		{
			ThrowIfDisposed();
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer", "Buffer cannot be null.");
			}
			if (offset < 0)
			{
				throw Class2973.smethod_1("offset", offset, "Argument is out of range of valid values.");
			}
			if (count < 0)
			{
				throw Class2973.smethod_1("count", count, "Argument is out of range of valid values.");
			}
			if (buffer.Length - offset < count)
			{
				throw new ArgumentException("Invalid offset.");
			}
			if ((access & StreamAccess.Writable) == 0)
			{
				throw new InvalidOperationException("Stream is not writable.");
			}
			while (count > 0)
			{
				Int32 chunkSize = Math.Min(count, 65536);
				session.method_10(handle, position, buffer, offset, chunkSize, null);
				// Advances by the chunk size sent, not by anything the session returns.
				position += chunkSize;
				offset += chunkSize;
				count -= chunkSize;
			}
		}

		protected override void OnDisposing()
		{
			base.OnDisposing();
			// The null check makes a second dispose do nothing, and clearing the handle afterwards
			// makes later calls throw ObjectDisposedException.
			if (handle != null)
			{
				session.method_6(handle, true, null);
				handle = null;
			}
		}
	}
}
