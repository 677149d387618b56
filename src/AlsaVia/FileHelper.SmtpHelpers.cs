/*
 * Wraps the file-system calls used elsewhere. It derives paths and names from file streams, builds
 * a new file name by adding or bumping a bracketed index, and opens files with fixed modes.
 * OpenLocalFile takes an ExceptionFactory, so the caller picks the exception type for each failure
 * message. The New*Exception helpers format their messages with PlatformUtils.Culture, and
 * CopyDateTimes copies selected timestamps from a FileItem onto a local file.
 */
using System;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia
{
	internal static class FileHelper
	{
		public static string GetFullPathFromStream(Stream stream)
		{
			FileStream fileStream = stream as FileStream;
			// Only a FileStream whose name is non-empty and does not start with '[' yields a path;
			// any other stream, null included, gives null.
			if (fileStream != null && !string.IsNullOrEmpty(fileStream.Name) && fileStream.Name[0] != '[')
			{
				return FileHelper.GetFullPath(fileStream.Name);
			}
			return null;
		}

		public static string GetFileNameFromStream(Stream stream)
		{
			FileStream fileStream = stream as FileStream;
			if (fileStream != null && !string.IsNullOrEmpty(fileStream.Name) && fileStream.Name[0] != '[')
			{
				return FileHelper.GetFileName(fileStream.Name);
			}
			return null;
		}

		public static string GetFileName(string path)
		{
			return Path.GetFileName(path);
		}

		/// <summary>
		/// Adds or increments a bracketed index before the extension. For "report[3].txt", '[' is
		/// found at 6 and ']' at 8, "3" is parsed, and the result is "report[4].txt"; "report.txt"
		/// becomes "report[1].txt", and "report" becomes "report[1]".
		/// </summary>
		public static string IncrementFileIndex(string fileName)
		{
			if (fileName.Length > 3)
			{
				int openIndex = fileName.LastIndexOf('[');
				// openIndex > 0 keeps a name that starts with '[' from being read as an index, and
				// the upper bound leaves at least two characters after the '['.
				if (openIndex > 0 && openIndex < fileName.Length - 2)
				{
					openIndex++;
					int closeIndex = fileName.LastIndexOf(']');
					// The ']' must end the string or sit right before a '.', so "a[2]b.txt" falls
					// through and becomes "a[2]b[1].txt".
					if (closeIndex > openIndex && (closeIndex == fileName.Length - 1 || fileName[closeIndex + 1] == '.'))
					{
						// Non-numeric or negative contents are not bumped, so "a[x].txt" becomes
						// "a[x][1].txt".
						if (PlatformUtils.TryParseInt(fileName.Substring(openIndex, closeIndex - openIndex), out int number) && number >= 0)
						{
							return string.Format(PlatformUtils.Culture, "{0}{1}{2}", new object[]
							{
								fileName.Substring(0, openIndex),
								number + 1,
								fileName.Substring(closeIndex)
							});
						}
					}
				}
			}
			int dotIndex = fileName.LastIndexOf('.');
			int nameStart = fileName.LastIndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) + 1;
			// A leading dot of the file name is not treated as an extension, so ".profile" becomes
			// ".profile[1]"; nor is a dot in a folder name.
			if (dotIndex > nameStart)
			{
				return string.Format(PlatformUtils.Culture, "{0}[1]{1}", new object[]
				{
					fileName.Substring(0, dotIndex),
					fileName.Substring(dotIndex)
				});
			}
			return fileName + "[1]";
		}

		public static string GetFullPath(string path)
		{
			string fullPath;
			try
			{
				fullPath = Path.GetFullPath(path);
			}
			catch (NotSupportedException)
			{
				// Unsupported path formats surface as ArgumentException for the path parameter,
				// not as NotSupportedException.
				throw new ArgumentException("Unsupported path format.", "path");
			}
			return fullPath;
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

		public static FileStream CreateFile(string path)
		{
			return FileHelper.OpenFile(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
		}

		public static FileStream OpenFileForRead(string path)
		{
			return FileHelper.OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		public static FileStream OpenFile(string path, FileMode mode, FileAccess access, FileShare share)
		{
			return new FileStream(path, mode, access, share);
		}

		/// <summary>
		/// Unlike CreateFile, which lets others read, this opens with FileShare.None, so no other
		/// handle can open the file while this one is open.
		/// </summary>
		public static FileStream CreateLocalFile(string path, FileHelper.ExceptionFactory exceptionFactory)
		{
			return FileHelper.OpenLocalFile(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, exceptionFactory);
		}

		public static FileStream OpenLocalFile(string path, FileMode mode, FileAccess access, FileShare share, FileHelper.ExceptionFactory exceptionFactory)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path", "Path cannot be null.");
			}
			// Paths that name a directory by their form are rejected before any open is tried:
			// ".", "..", or a path ending in a separator, separator-dot or separator-dot-dot. The
			// alternate separator is checked only when it differs from the main one. An empty path
			// skips this test and goes on to the FileStream constructor.
			if (path.Length > 0 && (path.Equals(".", StringComparison.OrdinalIgnoreCase) || path.Equals("..", StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.DirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.DirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase) || (Path.DirectorySeparatorChar != Path.AltDirectorySeparatorChar && (path.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.AltDirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.AltDirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase)))))
			{
				throw exceptionFactory("Local path is not a file but a directory.", null);
			}
			FileStream result;
			try
			{
				result = new FileStream(path, mode, access, share);
			}
			catch (DirectoryNotFoundException innerException)
			{
				// Checking whether the path is an existing directory picks the message, and the
				// original exception is kept as the inner exception.
				if (Directory.Exists(path))
				{
					throw exceptionFactory("Local path is not a file but a directory.", innerException);
				}
				throw exceptionFactory("Local path is not a file path or a part of the path doesn't exists.", innerException);
			}
			catch (UnauthorizedAccessException innerException2)
			{
				if (Directory.Exists(path))
				{
					throw exceptionFactory("Local path is not a file but a directory.", innerException2);
				}
				throw exceptionFactory("Local path is not a file path or you do not have permission to access it.", innerException2);
			}
			return result;
		}

		public static Exception NewDirectoryNotFoundException(string format, params object[] args)
		{
			return new DirectoryNotFoundException(string.Format(PlatformUtils.Culture, format, args));
		}

		public static Exception NewFileNotFoundException(string format, params object[] args)
		{
			return new FileNotFoundException(string.Format(PlatformUtils.Culture, format, args));
		}

		public static Exception NewIOException(string format, params object[] args)
		{
			return new IOException(string.Format(PlatformUtils.Culture, format, args));
		}

		public static Exception NewPathTooLongException(string format, params object[] args)
		{
			return new PathTooLongException(string.Format(PlatformUtils.Culture, format, args));
		}

		public static void CopyDateTimes(string path, FileItem sourceItem, FileItemDateTimeType dateTimes)
		{
			// None copies nothing. Otherwise each requested time is set only when the source has
			// it, so a missing source time leaves the local one as it is.
			if (dateTimes != FileItemDateTimeType.None)
			{
				LocalFileItem localFileItem = new LocalFileItem(path);
				if ((dateTimes & FileItemDateTimeType.CreationTime) != 0 && sourceItem.CreationTime != null)
				{
					localFileItem.SetCreationTime(sourceItem.CreationTime.Value);
				}
				if ((dateTimes & FileItemDateTimeType.LastWriteTime) != 0 && sourceItem.LastWriteTime != null)
				{
					localFileItem.SetLastWriteTime(sourceItem.LastWriteTime.Value);
				}
				if ((dateTimes & FileItemDateTimeType.LastAccessTime) != 0 && sourceItem.LastAccessTime != null)
				{
					localFileItem.SetLastAccessTime(sourceItem.LastAccessTime.Value);
				}
			}
		}

		/// <summary>
		/// Builds the exception that OpenLocalFile throws; innerException is null when the path was
		/// rejected by its form alone.
		/// </summary>
		public delegate Exception ExceptionFactory(string message, Exception innerException);
	}
}
