/*
 * Presents an open SFTP file handle as a Stream, turning reads, writes, length queries and
 * truncation into calls on the owning SftpSession. The stream keeps its own byte position, passes
 * it as the offset of every read and write, and splits transfers into requests of at most 64 KiB.
 * The handle also marks disposal: OnDispose closes it through the session and clears it, after
 * which every public member throws ObjectDisposedException. In append mode, set by the open flags
 * or InitializeAppend, Seek, both Position accessors, Length and SetLength throw
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using AlsaVia.Net;

internal class SftpStream : StreamBase {
	#region Members

	private readonly SftpSession session;
	/// <summary>
	/// Offset of the next read or write in the remote file; Read and Write advance it, and Seek
	/// sets it.
	/// </summary>
	private Int64 position;

	/// <summary>
	/// CanRead, CanWrite and CanSeek are derived from these flags; InitializeAppend may add Append
	/// after construction.
	/// </summary>
	private SftpOpenFlags flags;
	/// <summary>
	/// Null once disposed; EnsureNotDisposed treats null as disposed.
	/// </summary>
	private SftpHandle handle;
	#endregion

	private void EnsureNotDisposed() {
		if (handle == null) {
			throw new ObjectDisposedException("SftpStream");
		}
	}
	internal SftpStream(SftpSession sftp, SftpHandle handle, SftpOpenFlags flags) {
		if (sftp == null) {
			throw new ArgumentNullException("sftp");
		}

		if (handle == null) {
			throw new ArgumentNullException("handle");
		}

		session = sftp;
		this.handle = handle;
		this.flags = flags;
	}
	/// <summary>
	/// Moves the position to the current remote size so later writes land at the end, then sets
	/// Append so the position can no longer be read or changed.
	/// </summary>
	internal void InitializeAppend() {
		position = session.GetAttributes(handle, SftpAttributeFlags.Size, true, null).Length;
		flags |= SftpOpenFlags.Append;
	}
	public override bool CanRead {
		get {
			EnsureNotDisposed();

			return (flags & SftpOpenFlags.Read) == SftpOpenFlags.Read;
		}
	}
	public override bool CanSeek {
		get {
			EnsureNotDisposed();
			return (flags & SftpOpenFlags.Append) != SftpOpenFlags.Append;
		}
	}
	public override bool CanWrite {
		get {
			EnsureNotDisposed();

			return (flags & SftpOpenFlags.Write) == SftpOpenFlags.Write;
		}
	}
	public override void Flush() {
		EnsureNotDisposed();
	}
	public override Int64 Length {
		get {
			EnsureNotDisposed();
			if ((flags & SftpOpenFlags.Append) != SftpOpenFlags.Append) {
				// The size is requested from the server on every call rather than cached.
				return session.GetAttributes(handle, SftpAttributeFlags.Size, true, null).Length;
			} else {
				throw new InvalidOperationException("Stream is not seekable.");
			}
		}
	}
	public override Int64 Position {
		get {
			EnsureNotDisposed();
			if ((flags & SftpOpenFlags.Append) != SftpOpenFlags.Append) {
				return position;
			} else {
				throw new InvalidOperationException("Stream is not seekable.");
			}
		}
		set {
			EnsureNotDisposed();
			Seek(value, SeekOrigin.Begin);
		}
	}
	public override int Read(byte[] buffer, int offset, int count) {
		EnsureNotDisposed();
		if (buffer == null) {
			throw new ArgumentNullException("buffer", "Buffer cannot be null.");
		}

		if (offset < 0) {
			throw ArgumentHelper.OutOfRange("offset", offset, "Argument is out of range of valid values.");
		}

		if (count < 0) {
			throw ArgumentHelper.OutOfRange("count", count, "Argument is out of range of valid values.");
		}

		if ((buffer.Length - offset) < count) {
			throw new ArgumentException("Invalid offset.");
		}

		if ((flags & SftpOpenFlags.Read) != SftpOpenFlags.Read) {
			throw new InvalidOperationException("Stream is not readable.");
		}

		// Each request asks for at most 64 KiB; the loop advances by data.Length, not chunk, since
		// a reply can be shorter. Reading 100000 bytes asks for 65536, then for what is left.
		const int ChunkSize = 65536;
		int start = offset;
		while (count > 0) {
			Int32 chunk = Math.Min(count, ChunkSize);
			Byte[] data = session.Read(handle, position, chunk, null);

			// An empty reply is taken as end of file; the bytes copied so far, possibly zero, are
			// returned.
			if (data.Length == 0) {
				break;
			}

			data.CopyTo(buffer, offset);

			position += data.Length;
			offset += data.Length;
			count -= data.Length;
		}

		// offset has moved past every copied byte, so the difference is the total read.
		return offset - start;
	}
	public override Int64 Seek(Int64 offset, SeekOrigin origin) {
		EnsureNotDisposed();
		if ((flags & SftpOpenFlags.Append) == SftpOpenFlags.Append) {
			throw new InvalidOperationException("Stream is not seekable.");
		}

		Int64 newPosition = 0;

		switch (origin) {
			case SeekOrigin.Begin:
				newPosition = offset;
				break;
			case SeekOrigin.Current:
				newPosition = position + offset;
				break;
			case SeekOrigin.End:
				// Queries the remote length, so seeking from the end costs a round trip; length
				// 1000 with offset -10 gives 990.
				newPosition = Length + offset;
				break;
			default:
				throw ArgumentHelper.OutOfRange("origin", origin, "Argument is out of range of valid values.");
		}

		// A position past the end is accepted; only a negative result throws.
		if (newPosition >= 0) {
			position = newPosition;
		} else {
			throw ExceptionHelper.Create(SftpMessages.SeekBeforeBegin);
		}

		return position;
	}
	public override void SetLength(Int64 value) {
		EnsureNotDisposed();
		if ((flags & SftpOpenFlags.Append) != 0) {
			throw new InvalidOperationException("Stream is not seekable.");
		}

		if ((flags & SftpOpenFlags.Write) != SftpOpenFlags.Write) {
			throw new InvalidOperationException("Stream is not writable.");
		}

		// Sets Size on a new attribute set and applies it to the open handle; position is not
		// adjusted and may end up past the new length.
		SftpAttributes attributes = new SftpAttributes();
		attributes.Size = value;

		session.SetAttributes(handle, attributes, null);
	}
	public override void Write(byte[] buffer, int offset, int count) {
		EnsureNotDisposed();
		if (buffer == null) {
			throw new ArgumentNullException("buffer", "Buffer cannot be null.");
		}

		if (offset < 0) {
			throw ArgumentHelper.OutOfRange("offset", offset, "Argument is out of range of valid values.");
		}

		if (count < 0) {
			throw ArgumentHelper.OutOfRange("count", count, "Argument is out of range of valid values.");
		}

		if ((buffer.Length - offset) < count) {
			throw new ArgumentException("Invalid offset.");
		}

		if ((flags & SftpOpenFlags.Write) != SftpOpenFlags.Write) {
			throw new InvalidOperationException("Stream is not writable.");
		}

		// Sends at most 64 KiB per call at the current position, which in append mode starts at
		// the size read by InitializeAppend; 150000 bytes go out as 65536, 65536 and 18928.
		const int ChunkSize = 65536;
		while (count > 0) {
			Int32 chunk = Math.Min(count, ChunkSize);
			session.Write(handle, position, buffer, offset, chunk, null);

			// Advances by the full requested chunk after each call.
			position += chunk;
			offset += chunk;
			count -= chunk;
		}
	}
	/// <summary>
	/// Closes the remote handle at most once; clearing it makes a later dispose skip the close and
	/// makes other members report the stream as disposed.
	/// </summary>
	protected override void OnDispose() {
		base.OnDispose();
		if (handle != null) {
			session.Close(handle, true, null);
			handle = null;
		}
	}
}
