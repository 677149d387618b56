/*
 * Helpers for local files and streams: resolving the path or file name behind a FileStream,
 * building a numbered alternative path, opening file streams, creating formatted I/O exceptions
 * and copying timestamps onto a local file. OpenLocalFileStream rejects directory-like paths up
 * front. It turns open failures into exceptions built by a caller-supplied ExceptionFactory,
 * checking whether the path is an existing directory to choose the message.
 */
using System;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    static class StreamText
    {
        public delegate Exception ExceptionFactory(string message, Exception innerException);


        /// <summary>
        /// Returns null for any stream that is not a FileStream, and for one whose name is empty or
        /// starts with '['; otherwise the name goes through GetFullPathSafe.
        /// </summary>
        public static string GetStreamFullPath(Stream stream)
        {
            FileStream fileStream = (stream as FileStream);
            if (fileStream != null)
            {
                string name = fileStream.Name;
                if (!string.IsNullOrEmpty(name) && name[0] != '[')
                {
                    return GetFullPathSafe(name);
                }
            }
            return null;
        }

        /// <summary>
        /// Same checks as GetStreamFullPath, but returns only the last path component.
        /// </summary>
        public static string GetStreamFileName(Stream stream)
        {
            FileStream fileStream = (stream as FileStream);
            if (fileStream != null)
            {
                string name = fileStream.Name;
                if (!string.IsNullOrEmpty(name) && name[0] != '[')
                {
                    return GetFileNameFromPath(name);
                }
            }
            return null;
        }
		
        public static string GetFileNameFromPath(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// Example with brackets: in "file[1].txt" the '[' is at index 4 and the ']' at index 6,
        /// followed by '.', so "1" is parsed and the result is "file[2].txt". A '[' at index 0 is
        /// never used, and the ']' must either end the path or come just before a '.'.
        /// </summary>
        public static string GetNextIndexedPath(string path)
        {
            if (path.Length > 3)
            {
                int num = path.LastIndexOf('[');
                if (num > 0 && num < path.Length - 2)
                {
                    num++;
                    int num2 = path.LastIndexOf(']');
                    if (num2 > num && (num2 == path.Length - 1 || path[num2 + 1] == '.'))
                    {
                        string numString = path.Substring(num, num2 - num);
                        int num3;
                        if (Utilities.TryParseInt(numString, out num3) && num3 >= 0)
                        {
                            return string.Format(Utilities.Culture, "{0}{1}{2}",
                                path.Substring(0, num), num3 + 1, path.Substring(num2));
                        }
                    }
                }
            }
            // When no usable bracketed number is found, "[1]" goes before the last '.' of the file
            // name, so "file.txt" becomes "file[1].txt". A dot inside a directory name, as in
            // "dir.d/file", is ignored because it is not after the last separator, giving
            // "dir.d/file[1]".
            int num4 = path.LastIndexOf('.');
            int nameStart = path.LastIndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) + 1;
            if (num4 > nameStart)
            {
                return string.Format(Utilities.Culture, "{0}[1]{1}",
                    path.Substring(0, num4), path.Substring(num4));
            }
            return path + "[1]";
        }

        /// <summary>
        /// Only NotSupportedException is converted to ArgumentException; any other exception from
        /// Path.GetFullPath reaches the caller unchanged.
        /// </summary>
        public static string GetFullPathSafe(string path)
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

        /// <summary>
        /// FileMode.Create replaces an existing file, and FileShare.Read lets other handles read it
        /// while this stream is open.
        /// </summary>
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

        public static FileStream CreateLocalFile(string path, ExceptionFactory exceptionFactory)
        {
            return OpenLocalFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, exceptionFactory);
        }

        public static FileStream OpenLocalFileStream(string path, FileMode mode, FileAccess access, FileShare share, ExceptionFactory exceptionFactory)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "Path cannot be null.");
            }
            // Rejects ".", "..", and paths ending in a separator or in a separator followed by "."
            // or "..", also checking the alternate separator when it differs. An empty path skips
            // this check and is left to the FileStream constructor.
            if (path.Length > 0 && (path.Equals(".", StringComparison.OrdinalIgnoreCase) || path.Equals("..", StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.DirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.DirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase) || (Path.DirectorySeparatorChar != Path.AltDirectorySeparatorChar && (path.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.AltDirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase) || path.EndsWith(Path.AltDirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase)))))
            {
                throw exceptionFactory("Local path is not a file but a directory.", null);
            }
            FileStream result;
            // Only DirectoryNotFoundException and UnauthorizedAccessException are translated
            // through exceptionFactory; any other failure from the constructor propagates
            // unchanged.
            try
            {
                result = new FileStream(path, mode, access, share);
            }
            catch (DirectoryNotFoundException ex)
            {
                // A path naming an existing directory gets the directory message; otherwise the
                // message points at the path or its missing parts.
                if (Directory.Exists(path))
                {
                    throw exceptionFactory("Local path is not a file but a directory.", ex);
                }
                throw exceptionFactory("Local path is not a file path or a part of the path doesn't exists.", ex);
            }
            catch (UnauthorizedAccessException ex2)
            {
                // Opening an existing directory can also fail with UnauthorizedAccessException, so
                // the same directory check chooses the message here.
                if (Directory.Exists(path))
                {
                    throw exceptionFactory("Local path is not a file but a directory.", ex2);
                }
                throw exceptionFactory("Local path is not a file path or you do not have permission to access it.", ex2);
            }
            return result;
        }

        /// <summary>
        /// Each factory formats its message with Utilities.Culture and returns the exception
        /// without throwing it, so the caller must throw it.
        /// </summary>
        public static Exception CreateDirectoryNotFoundException(string format, params object[] args)
        {
            return new DirectoryNotFoundException(string.Format(Utilities.Culture, format, args));
        }

        public static Exception CreateFileNotFoundException(string format, params object[] args)
        {
            return new FileNotFoundException(string.Format(Utilities.Culture, format, args));
        }

        public static Exception CreateIOException(string format, params object[] args)
        {
            return new IOException(string.Format(Utilities.Culture, format, args));
        }

        public static Exception CreatePathTooLongException(string format, params object[] args)
        {
            return new PathTooLongException(string.Format(Utilities.Culture, format, args));
        }

        /// <summary>
        /// Does nothing for None. Otherwise each timestamp is written only when its flag is set in
        /// itemDateTimes and fileSystemItem has a value for it, so a missing time leaves the file's
        /// current one.
        /// </summary>
        public static void ApplyFileItemDateTimes(string path, FileItem fileSystemItem, FileItemDateTimeType itemDateTimes)
        {
            if (itemDateTimes != FileItemDateTimeType.None)
            {
                LocalFileItem localFileItem = new LocalFileItem(path);
                if ((itemDateTimes & FileItemDateTimeType.CreationTime) != FileItemDateTimeType.None && fileSystemItem.CreationTime != null)
                {
                    localFileItem.SetCreationTime(fileSystemItem.CreationTime.Value);
                }
                if ((itemDateTimes & FileItemDateTimeType.LastWriteTime) != FileItemDateTimeType.None && fileSystemItem.LastWriteTime != null)
                {
                    localFileItem.SetLastWriteTime(fileSystemItem.LastWriteTime.Value);
                }
                if ((itemDateTimes & FileItemDateTimeType.LastAccessTime) != FileItemDateTimeType.None && fileSystemItem.LastAccessTime != null)
                {
                    localFileItem.SetLastAccessTime(fileSystemItem.LastAccessTime.Value);
                }
            }
        }
    }
}
