/*
 * Exposes an open remote file as a Stream. Each Read and Write goes straight to the channel in
 * chunks of at most 65536 bytes, at a position tracked locally, and Length and SetLength act on
 * the handle through stat calls. The open flags gate what is allowed: Read and Write enable those
 * calls, and Append disables seeking. Disposal closes the remote handle once.
 */
using AlsaVia.FileSystem;
using System;
using System.IO;
using System.Security;
using System.Security.Permissions;

namespace AlsaVia.Net
{
	internal class SftpFileStream : DisposeAwareStream
	{
		public override bool CanRead
		{
			get
			{
				CheckDisposed();
				return (flags & SftpOpenFlags.Read) != 0;
			}
		}

		public override bool CanSeek
		{
			get
			{
				CheckDisposed();
				return (flags & SftpOpenFlags.Append) == 0;
			}
		}

		public override bool CanWrite
		{
			get
			{
				CheckDisposed();
				return (flags & SftpOpenFlags.Write) != 0;
			}
		}

		public override void Flush()
		{
			// Nothing is buffered here, because every Write is sent to the channel immediately, so
			// Flush only checks for disposal.
			CheckDisposed();
		}

		public override long Length
		{
			get
			{
				CheckDisposed();
				if ((flags & SftpOpenFlags.Append) != 0)
				{
					throw new InvalidOperationException("Stream is not seekable.");
				}
				// Each access issues a stat on the open handle that asks only for the size;
				// nothing is cached.
				return channel.Stat(handle, SftpAttributeFlags.Size, true, null).Length;
			}
		}

		public override long Position
		{
			get
			{
				CheckDisposed();
				if ((flags & SftpOpenFlags.Append) != 0)
				{
					throw new InvalidOperationException("Stream is not seekable.");
				}
				return position;
			}
			set
			{
				CheckDisposed();
				Seek(value, SeekOrigin.Begin);
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			CheckDisposed();
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer", "Buffer cannot be null.");
			}
			if (offset < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("offset", offset, "Argument is out of range of valid values.");
			}
			if (count < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("count", count, "Argument is out of range of valid values.");
			}
			if (buffer.Length - offset < count)
			{
				throw new ArgumentException("Invalid offset.");
			}
			if ((flags & SftpOpenFlags.Read) == 0)
			{
				throw new InvalidOperationException("Stream is not readable.");
			}
			int start = offset;
			while (count > 0)
			{
				// Requests are split into chunks of at most 65536 bytes. For example, a count of
				// 100000 asks for 65536 bytes, then 34464.
				int chunkSize = Math.Min(count, 65536);
				byte[] data = channel.ReadData(handle, position, chunkSize, null);
				// A null or empty chunk ends the read. The return value can be smaller than count.
				if (data == null || data.Length == 0)
				{
					break;
				}
				// The copy uses the returned chunk's length, which may be less than was asked. The
				// position, offset and count all advance by that length, and the loop asks again.
				data.CopyTo(buffer, offset);
				this.position += data.Length;
				offset += data.Length;
				count -= data.Length;
			}
			return offset - start;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			CheckDisposed();
			if ((flags & SftpOpenFlags.Append) != 0)
			{
				throw new InvalidOperationException("Stream is not seekable.");
			}
			long newPosition = 0L;
			switch (origin)
			{
			case SeekOrigin.Begin:
				newPosition = offset;
				break;
			case SeekOrigin.Current:
				newPosition = this.position + offset;
				break;
			case SeekOrigin.End:
				newPosition = this.Length + offset;
				break;
			default:
				throw ArgumentErrors.ArgumentOutOfRange("origin", origin, "Argument is out of range of valid values.");
			}
			// A negative result throws and leaves the position unchanged; positions beyond the end
			// are accepted.
			if (newPosition < 0L)
			{
				throw FileHelper.NewIOException("An attempt was made to move the position before the beginning of the stream.", new object[0]);
			}
			this.position = newPosition;
			return this.position;
		}

		public override void SetLength(long value)
		{
			CheckDisposed();
			if ((flags & SftpOpenFlags.Append) != 0)
			{
				throw new InvalidOperationException("Stream is not seekable.");
			}
			if ((flags & SftpOpenFlags.Write) == 0)
			{
				throw new InvalidOperationException("Stream is not writable.");
			}
			// Only the size attribute is set on a new attribute object and sent through SetStat on
			// the handle. The stream position is not changed.
			SftpAttributes sftpAttributes = new SftpAttributes();
			sftpAttributes.Size = value;
			channel.SetStat(handle, sftpAttributes, null);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			CheckDisposed();
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer", "Buffer cannot be null.");
			}
			if (offset < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("offset", offset, "Argument is out of range of valid values.");
			}
			if (count < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("count", count, "Argument is out of range of valid values.");
			}
			if (buffer.Length - offset < count)
			{
				throw new ArgumentException("Invalid offset.");
			}
			if ((flags & SftpOpenFlags.Write) == 0)
			{
				throw new InvalidOperationException("Stream is not writable.");
			}
			while (count > 0)
			{
				// Writes advance by chunkSize without any reply size, so each chunk of up to 65536
				// bytes counts as fully written.
				int chunkSize = Math.Min(count, 65536);
				channel.WriteData(handle, position, buffer, offset, chunkSize, null);
				this.position += chunkSize;
				offset += chunkSize;
				count -= chunkSize;
			}
		}

		internal SftpFileStream(SftpChannel channel, SftpHandle handle, SftpOpenFlags flags)
		{
			if (channel == null)
			{
				throw new ArgumentNullException("sftp");
			}
			if (handle == null)
			{
				throw new ArgumentNullException("handle");
			}
			this.channel = channel;
			this.handle = handle;
			this.flags = flags;
		}

		private void CheckDisposed()
		{
			// handle becomes null on disposal, so it also serves as the disposed flag for every
			// public member.
			if (handle == null)
			{
				throw new ObjectDisposedException("SftpStream");
			}
		}

		protected override void OnDisposing()
		{
			base.OnDisposing();
			// The null check makes repeated disposal do nothing; only the first call closes the
			// remote handle.
			if (handle != null)
			{
				channel.CloseHandle(handle, true, null);
				handle = null;
			}
		}

		internal void InitializeLength()
		{
			// Sets the position to the current remote size, so later writes land at the end. For
			// example, a 1200-byte file gives position 1200.
			position = channel.Stat(handle, SftpAttributeFlags.Size, true, null).Length;
			// Adding Append afterwards makes CanSeek false and makes Position, Length, Seek and
			// SetLength throw.
			flags |= SftpOpenFlags.Append;
		}

		private readonly SftpChannel channel;

		private long position;

		private SftpHandle handle;

		private SftpOpenFlags flags;
	}
}
