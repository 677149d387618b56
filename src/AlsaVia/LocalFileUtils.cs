/*
 * Helpers for local paths and FileStreams. They get names from streams, build unique names with an
 * index suffix and resolve full paths. They open streams with checks that turn directory-like
 * paths and open failures into exceptions built by a caller-supplied factory. They also copy a
 * FileItem's times onto a local file or directory.
 */
using System;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia
{
	static class LocalFileUtils
	{
		/// <summary>
		/// Lets the caller of OpenFileStreamChecked pick the exception type; it receives the
		/// message and the inner exception, which may be null.
		/// </summary>
		public delegate Exception ExceptionFactory(string message, Exception innerException);

		public static string GetFullPathFromStream(Stream stream)
		{
			var fileStream = stream as FileStream;
			// A FileStream opened from a handle rather than a path has a bracketed name such as
			// [Unknown], which is not a path, so null is returned.
			if (fileStream != null && !String.IsNullOrEmpty(fileStream.Name) && fileStream.Name[0] != '[')
				return ResolveFullPath(fileStream.Name);

			return null;
		}

		public static string GetFileNameFromStream(Stream stream)
		{
			var fileStream = stream as FileStream;
			// Same bracket rule as GetFullPathFromStream, but only the last path segment is
			// returned.
			if (fileStream != null && !String.IsNullOrEmpty(fileStream.Name) && fileStream.Name[0] != '[')
				return GetFileName(fileStream.Name);

			return null;
		}

		public static string GetFileName(string path)
		{
			return System.IO.Path.GetFileName(path);
		}

		/// <summary>
		/// Increments an existing index or adds [1]: "file[3].txt" gives "file[4].txt", "file.txt"
		/// gives "file[1].txt", "file" gives "file[1]", and "a[b].txt" fails the parse and gives
		/// "a[b][1].txt".
		/// </summary>
		public static string AddIndexSuffix(string path)
		{
			int number;
			// The shortest indexed path, such as "a[0]", has four characters.
			if (path.Length > 3)
			{
				int open = path.LastIndexOf('[');
				// The '[' must not be first and must have at least two characters after it, room
				// for a digit and ']'.
				if (open > 0 && open < path.Length - 2)
				{
					open++;
					int close = path.LastIndexOf(']');
					// The ']' must end the path or come just before the extension dot, and the
					// text between the brackets must parse as a non-negative number; otherwise a
					// new [1] is added below.
					if (close > open && (close == path.Length - 1 || path[close + 1] == '.') && CultureInfos.TryParseInt32(path.Substring(open, close - open), out number) && number >= 0)
						return String.Format(CultureInfos.Default, "{0}{1}{2}", path.Substring(0, open), number + 1, path.Substring(close));
				}
			}

			int dot = path.LastIndexOf('.');
			int separator = path.LastIndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
			// A dot at index 0 is not an extension, so ".txt" becomes ".txt[1]".
			// A dot in a folder name is not an extension either.
			if (dot > 0 && dot > separator)
				return String.Format(CultureInfos.Default, "{0}[1]{1}", path.Substring(0, dot), path.Substring(dot));

			return String.Concat(path, "[1]");
		}

		public static string ResolveFullPath(string path)
		{
			try
			{
				return Path.GetFullPath(path);
			}
			catch (NotSupportedException)
			{
				throw new ArgumentException("Unsupported path format.", "path");
			}
		}

		public static bool FileExists(string path)
		{
			return File.Exists(path);
		}

		public static bool DirectoryExists(string path)
		{
			return Directory.Exists(path);
		}

		public static void CreateDirectory(string path)
		{
			Directory.CreateDirectory(path);
		}

		public static FileStream CreateFileStream(string path)
		{
			return OpenFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
		}

		public static FileStream OpenReadStream(string path)
		{
			return OpenFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		public static FileStream OpenFileStream(string path, FileMode mode, FileAccess access, FileShare share)
		{
			return new FileStream(path, mode, access, share);
		}

		public static FileStream CreateExclusiveFileStream(string path, ExceptionFactory exceptionFactory)
		{
			return OpenFileStreamChecked(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, exceptionFactory);
		}

		public static FileStream OpenFileStreamChecked(string path, FileMode mode, FileAccess access, FileShare share, ExceptionFactory exceptionFactory)
		{
			if (path == null)
				throw new ArgumentNullException("path", "Path cannot be null.");

			// Rejects paths whose form alone names a directory: ".", "..", or a trailing
			// separator, optionally followed by "." or "..". The alternate separator is checked
			// only when it differs from the main one. "C:\data\" is rejected without touching the
			// disk, while an empty path is left to the FileStream constructor.
			if (path.Length > 0 && (path.Equals(".", StringComparison.OrdinalIgnoreCase)
				|| path.Equals("..", StringComparison.OrdinalIgnoreCase)
				|| path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase)
				|| path.EndsWith(Path.DirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase)
				|| path.EndsWith(Path.DirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase)
				|| (Path.DirectorySeparatorChar != Path.AltDirectorySeparatorChar && (path.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.AltDirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.AltDirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase)))))
				throw exceptionFactory("Local path is not a file but a directory.", null);

			try
			{
				return new FileStream(path, mode, access, share);
			}
			catch (DirectoryNotFoundException ex)
			{
				// The path may exist as a directory, so that case gets its own message.
				if (Directory.Exists(path))
					throw exceptionFactory("Local path is not a file but a directory.", ex);

				throw exceptionFactory("Local path is not a file path or a part of the path doesn't exists.", ex);
			}
			catch (UnauthorizedAccessException ex2)
			{
				// The directory check is repeated because opening a directory path may fail with
				// access denied rather than not found.
				if (Directory.Exists(path))
					throw exceptionFactory("Local path is not a file but a directory.", ex2);

				throw exceptionFactory("Local path is not a file path or you do not have permission to access it.", ex2);
			}
		}

		public static Exception CreateDirectoryNotFoundException(string format, params object[] args)
		{
			// These helpers format the message with CultureInfos.Default and set no inner
			// exception.
			return new DirectoryNotFoundException(String.Format(CultureInfos.Default, format, args));
		}

		public static Exception CreateFileNotFoundException(string format, params object[] args)
		{
			return new FileNotFoundException(String.Format(CultureInfos.Default, format, args));
		}

		public static Exception CreateIOException(string format, params object[] args)
		{
			return new IOException(String.Format(CultureInfos.Default, format, args));
		}

		public static Exception CreatePathTooLongException(string format, params object[] args)
		{
			return new PathTooLongException(String.Format(CultureInfos.Default, format, args));
		}

		/// <summary>
		/// Treats dateTimes as flags and copies each chosen time only when the item has it:
		/// CreationTime|LastWriteTime with a null LastWriteTime sets only the creation time. None
		/// returns before any LocalFileItem is made.
		/// </summary>
		public static void ApplyFileItemDateTimes(string path, FileItem item, FileItemDateTimeType dateTimes)
		{
			if (dateTimes == FileItemDateTimeType.None)
				return;

			var localItem = new LocalFileItem(path);
			if ((dateTimes & FileItemDateTimeType.CreationTime) != FileItemDateTimeType.None && item.CreationTime != null)
				localItem.SetCreationTime(item.CreationTime.Value);

			if ((dateTimes & FileItemDateTimeType.LastWriteTime) != FileItemDateTimeType.None && item.LastWriteTime != null)
				localItem.SetLastWriteTime(item.LastWriteTime.Value);

			if ((dateTimes & FileItemDateTimeType.LastAccessTime) != FileItemDateTimeType.None && item.LastAccessTime != null)
				localItem.SetLastAccessTime(item.LastAccessTime.Value);
		}
	}
}
