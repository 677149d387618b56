// Stand-in for the WinRT stream types (Windows.Storage.Streams: IBuffer, DataReader, IInputStream,
// IOutputStream, InputStreamOptions) and the buffer helpers of
// System.Runtime.InteropServices.WindowsRuntime, which exist only on Windows. Buffers are byte
// arrays and asynchronous calls return Tasks; only the members the parts call are here.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
	internal interface IBuffer
	{
		uint Capacity { get; }

		uint Length { get; set; }
	}

	internal enum InputStreamOptions
	{
		/// <summary>A read ends when the count is read or the stream ends.</summary>
		None = 0,
		/// <summary>A read ends as soon as some bytes are there.</summary>
		Partial = 1
	}

	internal interface IInputStream : IDisposable
	{
		/// <summary>Reads into buffer, sets its Length to the bytes read and returns it.</summary>
		Task<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options);
	}

	internal interface IOutputStream : IDisposable
	{
		/// <summary>Writes the buffer's Length bytes and returns that count.</summary>
		Task<uint> WriteAsync(IBuffer buffer);
	}

	/// <summary>Reads a received message, front to back.</summary>
	internal sealed class DataReader : IDisposable
	{
		private readonly byte[] data;

		private int position;

		internal DataReader(byte[] data)
		{
			this.data = data;
		}

		public uint UnconsumedBufferLength
		{
			get { return (uint)(data.Length - position); }
		}

		public IBuffer ReadBuffer(uint length)
		{
			if (length > UnconsumedBufferLength)
			{
				throw new ArgumentOutOfRangeException("length");
			}
			WindowsRuntimeBuffer.ArrayBuffer buffer = new WindowsRuntimeBuffer.ArrayBuffer(new byte[length]);
			Array.Copy(data, position, buffer.Data, 0, length);
			buffer.Length = length;
			position += (int)length;
			return buffer;
		}

		public void Dispose()
		{
		}
	}
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
	internal static class WindowsRuntimeBuffer
	{
		/// <summary>An empty buffer (Length 0) that holds up to capacity bytes.</summary>
		public static IBuffer Create(int capacity)
		{
			return new ArrayBuffer(new byte[capacity]);
		}

		internal sealed class ArrayBuffer : IBuffer
		{
			internal readonly byte[] Data;

			private uint length;

			internal ArrayBuffer(byte[] data)
			{
				Data = data;
			}

			public uint Capacity
			{
				get { return (uint)Data.Length; }
			}

			public uint Length
			{
				get { return length; }
				set
				{
					if (value > Capacity)
					{
						throw new ArgumentException("Length cannot exceed the buffer's capacity.", "value");
					}
					length = value;
				}
			}
		}
	}

	internal static class WindowsRuntimeBufferExtensions
	{
		internal static byte[] Bytes(this IBuffer buffer)
		{
			return ((WindowsRuntimeBuffer.ArrayBuffer)buffer).Data;
		}

		/// <summary>Copies the whole array to the start of the buffer, lengthening it if needed.</summary>
		public static void CopyTo(this byte[] source, IBuffer destination)
		{
			Array.Copy(source, destination.Bytes(), source.Length);
			if (destination.Length < source.Length)
			{
				destination.Length = (uint)source.Length;
			}
		}

		/// <summary>Copies count bytes, lengthening the destination if they end past its Length.</summary>
		public static void CopyTo(this IBuffer source, uint sourceIndex, IBuffer destination, uint destinationIndex, uint count)
		{
			Array.Copy(source.Bytes(), sourceIndex, destination.Bytes(), destinationIndex, count);
			if (destination.Length < destinationIndex + count)
			{
				destination.Length = destinationIndex + count;
			}
		}

		public static void CopyTo(this IBuffer source, uint sourceIndex, byte[] destination, int destinationIndex, int count)
		{
			Array.Copy(source.Bytes(), sourceIndex, destination, destinationIndex, count);
		}
	}
}
