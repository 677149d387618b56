/*
 * Local file-system helpers that get paths and names from streams, build indexed file names, open
 * files with fixed modes, and turn open failures into exceptions the caller chooses.
 * OpenFileChecked is the central path. It first screens out directory-shaped paths by their text
 * alone, and it looks at the disk only after an open has failed, so a successful open costs no
 * extra lookup. The New* methods format messages with the library culture and return the exception
 * rather than throwing it. ApplyItemDateTimes copies chosen timestamps from a FileItem onto a
 * local path.
 */
using System;
using System.IO;
using AlsaVia.FileSystem;
using s = System.String;

namespace AlsaVia
{
    internal static class FileHelper
    {
        /// <summary>
        /// Returns null unless the stream is a FileStream whose name is non-empty and does not
        /// begin with '['. A name starting with '[' is treated as carrying no usable path, as with
        /// the placeholder FileStream reports when it was opened from a handle.
        /// </summary>
        public static s GetStreamFullPath(Stream stream)
        {
            var fileStream = stream as FileStream;
            if (fileStream != null && !s.IsNullOrEmpty(fileStream.Name) && fileStream.Name[0] != '[')
                return GetFullPathSafe(fileStream.Name);
            return null;
        }

        public static s GetStreamFileName(Stream stream)
        {
            var fileStream = stream as FileStream;
            if (fileStream != null && !s.IsNullOrEmpty(fileStream.Name) && fileStream.Name[0] != '[')
                return GetFileName(fileStream.Name);
            return null;
        }

        public static s GetFileName(s path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// Increments a trailing numeric index, or adds one. For "report[3].txt" it finds '[' at 6
        /// and ']' at 8, parses "3" and returns "report[4].txt". The ']' must end the name or be
        /// followed directly by '.'. Anything else, including a negative or unparsable index, falls
        /// through and gets "[1]" inserted before the extension, so "report.txt" becomes
        /// "report[1].txt".
        /// </summary>
        public static s AppendIndexSuffix(s name)
        {
            if (name.Length > 3)
            {
                var start = name.LastIndexOf('[');
                // Because start must be greater than 0, a name that begins with '[' is never
                // treated as indexed, so "[3].txt" becomes "[3][1].txt".
                if (start > 0 && start < name.Length - 2)
                {
                    start++;
                    var end = name.LastIndexOf(']');
                    if (end > start)
                    {
                        if (end == name.Length - 1 || name[end + 1] == '.')
                        {
                            int index;
                            if (LibraryInitializer.TryParseInt(name.Substring(start, end - start), out index) && index >= 0)
                                return s.Format(LibraryInitializer.Culture, "{0}{1}{2}", name.Substring(0, start), index + 1, name.Substring(end));
                        }
                    }
                }
            }
            var dot = name.LastIndexOf('.');
            // LastIndexOfAny returns -1 when there is no separator, so nameStart is 0 for a bare
            // file name.
            var nameStart = name.LastIndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) + 1;
            // dot > nameStart, so a name that only starts with a dot has no extension and gets "[1]"
            // at the end, and a dot in a folder name is no extension either.
            if (dot > nameStart)
                return s.Format(LibraryInitializer.Culture, "{0}[1]{1}", name.Substring(0, dot), name.Substring(dot));
            return name + "[1]";
        }

        /// <summary>
        /// Only NotSupportedException is translated, into an ArgumentException on "path"; other
        /// errors from Path.GetFullPath propagate unchanged.
        /// </summary>
        public static s GetFullPathSafe(s path)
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

        public static bool FileExists(s path)
        {
            return File.Exists(path);
        }

        public static bool DirectoryExists(s path)
        {
            return Directory.Exists(path);
        }

        public static void CreateDirectory(s path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// FileMode.Create creates the file or truncates it, and FileShare.Read lets other readers
        /// open it while this stream holds it.
        /// </summary>
        public static FileStream CreateFileForWrite(s path)
        {
            return OpenFile(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
        }

        public static FileStream OpenFileForRead(s path)
        {
            return OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public static FileStream OpenFile(s path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
        {
            return new FileStream(path, fileMode, fileAccess, fileShare);
        }

        /// <summary>
        /// Unlike CreateFileForWrite, this shares nothing with other openers and reports failures
        /// through the callback.
        /// </summary>
        public static FileStream CreateFileChecked(s path, FileOpenCallback createException)
        {
            return OpenFileChecked(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, createException);
        }

        public static FileStream OpenFileChecked(s path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare, FileOpenCallback createException)
        {
            if (path == null)
                throw new ArgumentNullException("path", "Path cannot be null.");
            // Rejects, by their text alone, paths that can only name a directory: "." or "..", or
            // a path ending in a separator, a separator plus "." or a separator plus "..". The
            // alternate-separator forms are tested only where that character differs from the main
            // separator. An empty path skips this check and is left for the FileStream constructor
            // to reject.
            if (path.Length > 0 && (s.Equals(path, ".", StringComparison.OrdinalIgnoreCase) || s.Equals(path, "..", StringComparison.OrdinalIgnoreCase) ||
                path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) ||
                path.EndsWith(Path.DirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase) ||
                path.EndsWith(Path.DirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase) ||
                Path.DirectorySeparatorChar != Path.AltDirectorySeparatorChar &&
                (path.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) ||
                 path.EndsWith(Path.AltDirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase) ||
                 path.EndsWith(Path.AltDirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase))))
                throw createException("Local path is not a file but a directory.", null);
            try
            {
                return new FileStream(path, fileMode, fileAccess, fileShare);
            }
            catch (DirectoryNotFoundException ex)
            {
                if (Directory.Exists(path))
                    throw createException("Local path is not a file but a directory.", ex);
                throw createException("Local path is not a file path or a part of the path doesn't exists.", ex);
            }
            catch (UnauthorizedAccessException ex2)
            {
                if (Directory.Exists(path))
                    throw createException("Local path is not a file but a directory.", ex2);
                throw createException("Local path is not a file path or you do not have permission to access it.", ex2);
            }
        }

        /// <summary>
        /// These return the exception instead of throwing it, so a call site reads throw
        /// NewFileNotFound(...).
        /// </summary>
        public static Exception NewDirectoryNotFound(s format, params object[] args)
        {
            return new DirectoryNotFoundException(s.Format(LibraryInitializer.Culture, format, args));
        }

        public static Exception NewFileNotFound(s format, params object[] args)
        {
            return new FileNotFoundException(s.Format(LibraryInitializer.Culture, format, args));
        }

        public static Exception NewIOException(s format, params object[] args)
        {
            return new IOException(s.Format(LibraryInitializer.Culture, format, args));
        }

        public static Exception NewPathTooLong(s format, params object[] args)
        {
            return new PathTooLongException(s.Format(LibraryInitializer.Culture, format, args));
        }

        /// <summary>
        /// Bits 1, 2 and 4 select the creation, last-write and last-access times. A value of 0
        /// returns without creating a LocalFileItem, and a selected time that the source item
        /// leaves null is skipped rather than cleared.
        /// </summary>
        public static void ApplyItemDateTimes(s path, FileItem fileSystemItem, FileItemDateTimeType itemDateTimes)
        {
            if (itemDateTimes != 0)
            {
                var localFileItem = new LocalFileItem(path);
                if (((int)itemDateTimes & 1) != 0 && fileSystemItem.CreationTime != null)
                    localFileItem.SetCreationTime(fileSystemItem.CreationTime.Value);
                if (((int)itemDateTimes & 2) != 0 && fileSystemItem.LastWriteTime != null)
                    localFileItem.SetLastWriteTime(fileSystemItem.LastWriteTime.Value);
                if (((int)itemDateTimes & 4) != 0 && fileSystemItem.LastAccessTime != null)
                    localFileItem.SetLastAccessTime(fileSystemItem.LastAccessTime.Value);
            }
        }

        /// <summary>
        /// Lets each caller choose which exception OpenFileChecked throws, built from a message and
        /// the underlying cause, which may be null.
        /// </summary>
        public delegate Exception FileOpenCallback(s message, Exception innerException);
    }
}
