// Stand-in for WinRT's random-access stream (Windows.Storage.Streams.IRandomAccessStream) and
// its AsStream adapter (System.IO.WindowsRuntimeStreamExtensions), which can't be had here: a
// System.IO.FileStream underneath. Only the members 001's StorageFileStream calls.
using System;
using System.IO;

namespace Windows.Storage.Streams
{
	internal interface IRandomAccessStream : IDisposable
	{
		bool CanRead { get; }

		bool CanWrite { get; }
	}

	internal sealed class FileRandomAccessStream : IRandomAccessStream
	{
		internal readonly Stream Stream;

		internal FileRandomAccessStream(Stream stream)
		{
			Stream = stream;
		}

		public bool CanRead
		{
			get { return Stream.CanRead; }
		}

		public bool CanWrite
		{
			get { return Stream.CanWrite; }
		}

		public void Dispose()
		{
			Stream.Dispose();
		}
	}
}

namespace System.IO
{
	internal static class WindowsRuntimeStreamExtensions
	{
		public static Stream AsStream(this global::Windows.Storage.Streams.IRandomAccessStream windowsRuntimeStream)
		{
			return ((global::Windows.Storage.Streams.FileRandomAccessStream)windowsRuntimeStream).Stream;
		}
	}
}
