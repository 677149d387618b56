using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace AlsaVia
{
	/// <summary>Assembly and runtime facts, the licence key setup, and argument checks the server calls.</summary>
	internal static class AssemblyVersionHelper
	{
		/// <summary>
		/// Sets the licence key from the location of the assembly, as the other parts' licence
		/// helpers do; without a licence this throws.
		/// </summary>
		internal static void smethod_7()
		{
			Licensing.Key = "file://" + Assembly.GetExecutingAssembly().Location;
		}

		/// <summary>True where the Win32 file system calls cannot be used (not Windows).</summary>
		internal static bool IsNotWindows
		{
			get { return !OperatingSystem.IsWindows(); }
		}

		/// <summary>The line ending of this system, as the SFTP "newline" extension announces it.</summary>
		internal static string NewLine
		{
			get { return Environment.NewLine; }
		}

		internal static Version GetVersion(Type type)
		{
			return type.Assembly.GetName().Version;
		}

		internal static void ValidateBufferArguments(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException("offset");
			if (count < 0 || count > buffer.Length - offset)
				throw new ArgumentOutOfRangeException("count");
		}
	}

	/// <summary>Unix time as SFTP and SCP carry it.</summary>
	internal static class TimeConverter
	{
		internal static long ToUnixSeconds(DateTime time)
		{
			return (long)Math.Floor((time.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds);
		}

		internal static int GetNanoseconds(DateTime time)
		{
			return (int)((time.ToUniversalTime() - DateTime.UnixEpoch).Ticks % TimeSpan.TicksPerSecond) * 100;
		}

		internal static DateTime FromUnixTime(long seconds, int nanoseconds)
		{
			return DateTime.UnixEpoch.AddSeconds(seconds).AddTicks(nanoseconds / 100);
		}

		/// <summary>Reads unix seconds ("1700000000") as a UTC time.</summary>
		internal static bool TryParse(string text, out DateTime time)
		{
			long seconds;
			if (long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out seconds))
			{
				time = DateTime.UnixEpoch.AddSeconds(seconds);
				return true;
			}
			time = DateTime.MinValue;
			return false;
		}

		internal static string Format(DateTime time)
		{
			return ToUnixSeconds(time).ToString(CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Event data carrying one value.</summary>
	internal class DataEventArgs<T> : EventArgs
	{
		private readonly T data;

		public DataEventArgs(T data)
		{
			this.data = data;
		}

		public T Data
		{
			get { return data; }
		}
	}
}

namespace AlsaVia.Net.Servers
{
	/// <summary>
	/// The Diffie-Hellman groups the file server's cache starts with, as prime/generator pairs: the
	/// Oakley groups 2, 14, 15 and 16 (RFC 2409, RFC 3526).
	/// </summary>
	internal static class EmptyPlaceholder
	{
		internal static readonly byte[][] Blocks =
		{
			Security.AsymmetricKeyAlgorithm.FromHex(Security.AsymmetricKeyAlgorithm.Group2), new byte[] { 2 },
			Security.AsymmetricKeyAlgorithm.FromHex(Security.AsymmetricKeyAlgorithm.Group14), new byte[] { 2 },
			Security.AsymmetricKeyAlgorithm.FromHex(Security.AsymmetricKeyAlgorithm.Group15), new byte[] { 2 },
			Security.AsymmetricKeyAlgorithm.FromHex(Security.AsymmetricKeyAlgorithm.Group16), new byte[] { 2 },
		};
	}
}

namespace AlsaVia.Commands
{
	/// <summary>A command run by the virtual shell on its own thread.</summary>
	internal interface ICommand
	{
		int ExitStatus { get; }

		bool IsRunning { get; }

		void Start(Stream input, Stream output, Stream error);

		/// <summary>Marks the command as closed, so errors from closed streams are expected.</summary>
		void Close();

		/// <summary>Asks the command to stop at its next check.</summary>
		void Shutdown();

		bool WaitForExit(int timeout);

		event EventHandler Finished;
	}

	/// <summary>A stream whose Close is a protected hook run when the stream is disposed.</summary>
	internal abstract class StreamBase : Stream
	{
		protected new virtual void Close()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Close();
			base.Dispose(disposing);
		}
	}
}

namespace AlsaVia.Net.Protocols
{
	/// <summary>
	/// A bounded in-memory pipe between two threads: WriteStream blocks while the pipe is full,
	/// ReadStream blocks while it is empty and reads 0 once the writing side is closed. Consumed is
	/// raised after a read frees space.
	/// </summary>
	internal class DuplexPipe
	{
		private readonly object syncRoot = new object();
		private readonly byte[] data;
		private int start;
		private int count;
		private bool writerClosed;
		private bool closed;

		public event EventHandler Consumed;

		public DuplexPipe(int capacity)
		{
			data = new byte[capacity];
			WriteStream = new PipeStream(this, false);
			ReadStream = new PipeStream(this, true);
		}

		public Stream WriteStream { get; private set; }

		public Stream ReadStream { get; private set; }

		public int FreeSpace
		{
			get { lock (syncRoot) return data.Length - count; }
		}

		/// <summary>Closes both ends; blocked readers and writers are released.</summary>
		public void Close()
		{
			lock (syncRoot)
			{
				closed = true;
				writerClosed = true;
				Monitor.PulseAll(syncRoot);
			}
		}

		private void CloseWriter()
		{
			lock (syncRoot)
			{
				writerClosed = true;
				Monitor.PulseAll(syncRoot);
			}
		}

		private int Read(byte[] buffer, int offset, int length)
		{
			int read;
			lock (syncRoot)
			{
				while (count == 0)
				{
					if (closed)
						throw new ObjectDisposedException("DuplexPipe");
					if (writerClosed)
						return 0;
					Monitor.Wait(syncRoot);
				}
				read = Math.Min(length, count);
				for (int i = 0; i < read; i++)
					buffer[offset + i] = data[(start + i) % data.Length];
				start = (start + read) % data.Length;
				count -= read;
				Monitor.PulseAll(syncRoot);
			}
			EventHandler consumed = Consumed;
			if (consumed != null)
				consumed(this, EventArgs.Empty);
			return read;
		}

		private void Write(byte[] buffer, int offset, int length)
		{
			lock (syncRoot)
			{
				while (length > 0)
				{
					if (closed || writerClosed)
						throw new ObjectDisposedException("DuplexPipe");
					if (count == data.Length)
					{
						Monitor.Wait(syncRoot);
						continue;
					}
					int chunk = Math.Min(length, data.Length - count);
					for (int i = 0; i < chunk; i++)
						data[(start + count + i) % data.Length] = buffer[offset + i];
					count += chunk;
					offset += chunk;
					length -= chunk;
					Monitor.PulseAll(syncRoot);
				}
			}
		}

		private class PipeStream : Stream
		{
			private readonly DuplexPipe pipe;
			private readonly bool reading;

			public PipeStream(DuplexPipe pipe, bool reading)
			{
				this.pipe = pipe;
				this.reading = reading;
			}

			public override bool CanRead { get { return reading; } }
			public override bool CanWrite { get { return !reading; } }
			public override bool CanSeek { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }

			public override int Read(byte[] buffer, int offset, int count)
			{
				if (!reading)
					throw new NotSupportedException();
				return pipe.Read(buffer, offset, count);
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				if (reading)
					throw new NotSupportedException();
				pipe.Write(buffer, offset, count);
			}

			protected override void Dispose(bool disposing)
			{
				// Closing the writing end ends the data; closing the reading end closes the pipe.
				if (reading)
					pipe.Close();
				else
					pipe.CloseWriter();
				base.Dispose(disposing);
			}
		}
	}
}
