// Stands in, in the net48 build only, for the members of .NET (Core) outside cryptography that
// .NET Framework 4.8 lacks and the library calls (text encodings, time, hex, platform checks,
// streams, sockets, file links and times). Each does the real work with what .NET Framework has.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;

namespace System.IO
{
	internal static class Net48Links
	{
		[DllImport("libc", SetLastError = true)]
		private static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);

		[DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern uint GetFinalPathNameByHandle(SafeFileHandle file, StringBuilder path, uint size, uint flags);

		private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

		/// <summary>readlink(2); null where the path is no symbolic link (on Windows: no reparse point).</summary>
		internal static string ReadLink(string path)
		{
			if (IsWindows)
				return File.Exists(path) || Directory.Exists(path)
					? ((File.GetAttributes(path) & FileAttributes.ReparsePoint) != 0 ? WindowsTarget(path) : null) : null;
			byte[] buffer = new byte[4096];
			long length = (long)readlink(path, buffer, (IntPtr)buffer.Length);
			return length < 0 ? null : Encoding.UTF8.GetString(buffer, 0, (int)length);
		}

		private static string WindowsTarget(string path)
		{
			using (SafeFileHandle handle = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1, FileOptions.None).SafeFileHandle)
				return HandlePath(handle);
		}

		/// <summary>The path of an open file: /proc/self/fd on Unix, GetFinalPathNameByHandle on Windows.</summary>
		internal static string HandlePath(SafeFileHandle handle)
		{
			if (!IsWindows)
				return "/proc/self/fd/" + handle.DangerousGetHandle().ToInt64();
			StringBuilder path = new StringBuilder(1024);
			if (GetFinalPathNameByHandle(handle, path, (uint)path.Capacity, 0) == 0)
				throw new IOException("The file's path cannot be read.", Marshal.GetHRForLastWin32Error());
			string result = path.ToString();
			return result.StartsWith(@"\\?\", StringComparison.Ordinal) ? result.Substring(4) : result;
		}
	}
}

// Extension containers stand in the global namespace, which every caller sees.
internal static class Net48RuntimeExtensions
{
	extension(DateTime)
	{
		public static DateTime UnixEpoch => new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	}

	extension(Enum)
	{
		public static TEnum[] GetValues<TEnum>() where TEnum : struct, Enum
		{
			return (TEnum[])Enum.GetValues(typeof(TEnum));
		}
	}

	extension(TimeSpan span)
	{
		public double TotalMicroseconds => span.Ticks / 10.0;
	}

	extension(Stopwatch)
	{
		public static TimeSpan GetElapsedTime(long startingTimestamp)
		{
			return TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startingTimestamp) / (double)Stopwatch.Frequency);
		}
	}

	extension(Environment)
	{
		/// <summary>Milliseconds of a monotonic clock (Stopwatch), without the 32-bit wrap of TickCount.</summary>
		public static long TickCount64 => (long)(Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000.0));
	}

	extension(OperatingSystem)
	{
		public static bool IsWindows()
		{
			return Environment.OSVersion.Platform == PlatformID.Win32NT;
		}
	}

	extension(Convert)
	{
		public static string ToHexString(byte[] data)
		{
			StringBuilder text = new StringBuilder(data.Length * 2);
			foreach (byte b in data)
				text.Append(b.ToString("X2"));
			return text.ToString();
		}

		public static byte[] FromHexString(string hex)
		{
			if (hex.Length % 2 != 0)
				throw new FormatException("The hex string has an odd length.");
			byte[] data = new byte[hex.Length / 2];
			for (int i = 0; i < data.Length; i++)
				data[i] = byte.Parse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
			return data;
		}
	}
}

internal static class Net48EncodingExtensions
{
	extension(Encoding)
	{
		public static Encoding Latin1 => Encoding.GetEncoding(28591);
	}
}

internal static class Net48CompressionExtensions
{
	extension(CompressionLevel)
	{
		/// <summary>.NET Framework's strongest level is Optimal.</summary>
		public static CompressionLevel SmallestSize => CompressionLevel.Optimal;
	}
}

internal static class Net48IOExtensions
{
	public static bool ContainsAnyExcept(this Span<byte> span, byte value)
	{
		foreach (byte b in span)
			if (b != value)
				return true;
		return false;
	}

	public static int ReadAtLeast(this Stream stream, Span<byte> buffer, int minimumBytes, bool throwOnEndOfStream)
	{
		byte[] data = new byte[buffer.Length];
		int total = 0;
		while (total < minimumBytes)
		{
			int read = stream.Read(data, total, data.Length - total);
			if (read == 0)
			{
				if (throwOnEndOfStream)
					throw new EndOfStreamException();
				break;
			}
			total += read;
		}
		data.AsSpan(0, total).CopyTo(buffer);
		return total;
	}

	extension(FileSystemInfo info)
	{
		/// <summary>The target of a symbolic link (readlink), or null for anything else.</summary>
		public string LinkTarget => Net48Links.ReadLink(info.FullName);
	}

	extension(Directory)
	{
		public static FileSystemInfo ResolveLinkTarget(string linkPath, bool returnFinalTarget)
		{
			string target = Net48Links.ReadLink(linkPath);
			if (target == null)
				return null;
			string path = linkPath;
			for (int hops = 0; target != null; hops++)
			{
				if (hops == 40)
					throw new IOException("Too many levels of symbolic links: " + linkPath);
				path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), target));
				target = returnFinalTarget ? Net48Links.ReadLink(path) : null;
			}
			return new DirectoryInfo(path);
		}
	}

	extension(Path)
	{
		public static string TrimEndingDirectorySeparator(string path)
		{
			if (path.Length > 1 && (path[path.Length - 1] == Path.DirectorySeparatorChar || path[path.Length - 1] == Path.AltDirectorySeparatorChar)
				&& path.Length != Path.GetPathRoot(path).Length)
				return path.Substring(0, path.Length - 1);
			return path;
		}
	}

	extension(File)
	{
		public static void SetLastWriteTime(SafeFileHandle handle, DateTime lastWriteTime)
		{
			File.SetLastWriteTime(Net48Links.HandlePath(handle), lastWriteTime);
		}

		public static void SetLastAccessTime(SafeFileHandle handle, DateTime lastAccessTime)
		{
			File.SetLastAccessTime(Net48Links.HandlePath(handle), lastAccessTime);
		}
	}
}

internal static class Net48NetExtensions
{
	extension(IPEndPoint)
	{
		/// <summary>An address with an optional port ("1.2.3.4:25", "[::1]:25", "::1").</summary>
		public static bool TryParse(string s, out IPEndPoint result)
		{
			result = null;
			IPAddress address;
			int port = 0;
			int colon = s.LastIndexOf(':');
			int bracket = s.LastIndexOf(']');
			bool hasPort = colon > 0 && (s.IndexOf(':') == colon || bracket == colon - 1);
			string host = hasPort ? s.Substring(0, colon) : s;
			if (hasPort && !int.TryParse(s.Substring(colon + 1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out port))
				return false;
			if (host.StartsWith("[", StringComparison.Ordinal) && host.EndsWith("]", StringComparison.Ordinal))
				host = host.Substring(1, host.Length - 2);
			if (port > IPEndPoint.MaxPort || !IPAddress.TryParse(host, out address))
				return false;
			result = new IPEndPoint(address, port);
			return true;
		}
	}
}

internal static class Net48SocketExtensions
{
	public static Task<int> ReceiveAsync(this Socket socket, Memory<byte> buffer, SocketFlags socketFlags)
	{
		ArraySegment<byte> segment = Segment(buffer);
		return Task<int>.Factory.FromAsync(
			(callback, state) => socket.BeginReceive(segment.Array, segment.Offset, segment.Count, socketFlags, callback, state),
			socket.EndReceive, null);
	}

	public static Task<int> SendAsync(this Socket socket, ReadOnlyMemory<byte> buffer, SocketFlags socketFlags)
	{
		ArraySegment<byte> segment = Segment(MemoryMarshal.AsMemory(buffer));
		return Task<int>.Factory.FromAsync(
			(callback, state) => socket.BeginSend(segment.Array, segment.Offset, segment.Count, socketFlags, callback, state),
			socket.EndSend, null);
	}

	private static ArraySegment<byte> Segment(Memory<byte> buffer)
	{
		ArraySegment<byte> segment;
		if (!MemoryMarshal.TryGetArray<byte>(buffer, out segment))
			throw new NotSupportedException("The buffer is not backed by an array.");
		return segment;
	}
}
