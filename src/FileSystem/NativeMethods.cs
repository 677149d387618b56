using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace FileSystem
{
	/// <summary>The Win32 file calls WindowsFileSystem makes (kernel32, Unicode).</summary>
	internal static class NativeMethods
	{
		public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

		public enum InfoLevel
		{
			Standard
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct FileTime
		{
			public uint LowDateTime;
			public uint HighDateTime;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct FileAttributeData
		{
			public uint FileAttributes;
			public FileTime CreationTime;
			public FileTime LastAccessTime;
			public FileTime LastWriteTime;
			public uint FileSizeHigh;
			public uint FileSizeLow;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct FindData
		{
			public uint FileAttributes;
			public FileTime CreationTime;
			public FileTime LastAccessTime;
			public FileTime LastWriteTime;
			public uint FileSizeHigh;
			public uint FileSizeLow;
			public uint Reserved0;
			public uint Reserved1;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string FileName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
			public string AlternateFileName;
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr FindFirstFile(string fileName, out FindData findData);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool FindNextFile(IntPtr findFile, out FindData findData);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool FindClose(IntPtr findFile);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool GetFileAttributesEx(string fileName, InfoLevel infoLevel, out FileAttributeData data);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool ReadFile(SafeFileHandle file, IntPtr buffer, uint numberOfBytesToRead, out uint numberOfBytesRead, IntPtr overlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool WriteFile(SafeFileHandle file, IntPtr buffer, uint numberOfBytesToWrite, out uint numberOfBytesWritten, IntPtr overlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool SetFilePointerEx(SafeFileHandle file, long distanceToMove, out long newFilePointer, SeekMode moveMethod);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool SetEndOfFile(SafeFileHandle file);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool SetFileTime(SafeFileHandle file, FileTime[] creationTime, FileTime[] lastAccessTime, FileTime[] lastWriteTime);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool CreateDirectory(string pathName, IntPtr securityAttributes);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool RemoveDirectory(string pathName);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool DeleteFile(string fileName);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool MoveFileWithProgress(string existingFileName, string newFileName, IntPtr progressRoutine, IntPtr data, int flags);
	}
}
