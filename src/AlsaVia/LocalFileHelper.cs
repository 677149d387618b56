/*
 * Wraps local file-system work: recovering a path from an open stream, building indexed file
 * names, opening file streams, and copying an item's time stamps onto a local file. Failures from
 * opening streams become exceptions made by a caller-supplied ExceptionFactory. Stream creation
 * goes through NewFileStream or CreateCheckedFileStream; the latter first rejects paths shaped
 * like directories and, when opening fails, probes Directory.Exists to choose a message. The
 * Create...Exception helpers format their message with invariant culture, and
 * ApplyFileItemDateTimes uses LocalFileItem to write only the times selected by flags.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.AccessControl;
using System.Security.Permissions;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    internal static class LocalFileHelper
    {
        public static string GetStreamFullPath(Stream stream)
        {
            // Only a FileStream with a non-empty name that does not begin with '[' is taken as
            // having a real path. Any other stream, including one whose name is a bracketed
            // placeholder, yields null.
            if (stream is FileStream fileStream &&
                !String.IsNullOrEmpty(fileStream.Name) &&
                fileStream.Name[0] != '[')
                return ToFullPath(fileStream.Name);
            return null;
        }

        public static string GetStreamFileName(Stream stream)
        {
            if (stream is FileStream fileStream &&
                        !String.IsNullOrEmpty(fileStream.Name) &&
                        fileStream.Name[0] != '[')
                return GetFileNameFromPath(fileStream.Name);
            return null;
        }

        public static string GetFileNameFromPath (string path)
        { return System.IO.Path.GetFileName(path); }

        /// <summary>
        /// Produces the next indexed variant of a name: an existing numeric index in brackets is
        /// incremented, otherwise "[1]" is inserted before the extension or appended.
        /// </summary>
        public static string NormalizeIndexedName (string path)
        {
            int iOpening;
            int iClosing;
            int i;

            // Paths of three characters or fewer cannot hold a name plus a bracketed index, so
            // they go straight to adding "[1]".
            if (path.Length > 3)
            {
                iOpening = path.LastIndexOf('[');
                // The '[' must not be the first character and must leave at least two characters
                // after it, room for a digit and ']'. A leading '[' is therefore not an index, so
                // "[2].txt" becomes "[2][1].txt".
                if (0 < iOpening && iOpening < path.Length-2)
                {
                    ++iOpening;
                    iClosing = path.LastIndexOf(']');
                    if (iOpening<iClosing)
                    {
                        // The ']' must end the path or be followed directly by a dot, so
                        // "a[2].txt" and "a[2]" count as indexed, but "a[2]b.txt" becomes
                        // "a[2]b[1].txt".
                        if (iClosing == path.Length - 1 ||
                            path[iClosing + 1] == '.')
                        {
                            // For "file[3].txt" the text between positions 5 and 6 parses to 3,
                            // and the result keeps "file[" and "].txt" around 4, giving
                            // "file[4].txt". Text that does not parse, or a negative number, falls
                            // through to adding "[1]".
                            if (PathUtilities.TryParseInt(path.Substring(iOpening, iClosing - iOpening), out i) &&
                                0 <= i)
                            {
                                return string.Format(PathUtilities.InvariantCulture,
                                                "{0}{1}{2}",
                                                path.Substring(0, iOpening),
                                                i + 1,
                                                path.Substring(iClosing));
                            }
                        }
                    }
                }
            }
            // Find last dot
            iClosing = path.LastIndexOf('.');
            // LastIndexOfAny returns -1 when there is no separator, so nameStart is 0 for a bare
            // file name.
            int nameStart = path.LastIndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) + 1;
            // A dot at the start of the file name, as in ".txt", is not treated as an extension
            // start, so the result is ".txt[1]"; nor is a dot in a folder name.
            if (nameStart < iClosing)
            {
                // "report.txt" becomes "report[1].txt", and "a.b.txt" becomes "a.b[1].txt" because
                // only the last dot splits off the extension.
                return string.Format(PathUtilities.InvariantCulture,
                                                "{0}[1]{1}",
                                                path.Substring(0, iClosing),
                                                path.Substring(iClosing));
            }
            // Reached for names with no usable dot, so "dir/name" becomes "dir/name[1]".
            return path + "[1]";
        }

        public static string ToFullPath (string path)
        {
            // Only NotSupportedException is converted, to an ArgumentException naming path; other
            // exceptions from GetFullPath propagate unchanged.
            try
            { return System.IO.Path.GetFullPath(path); }
            catch (NotSupportedException)
            { throw new ArgumentException("Unsupported path format.", "path"); }
        }

        public static bool FileExists(string path)
        { return File.Exists(path); }

        public static bool DirectoryExists(string path)
        { return Directory.Exists(path); }


        public static void CreateDirectory(string path)
        {  Directory.CreateDirectory(path); }

        public static FileStream CreateFileStream(string filePath)
        {
            // FileMode.Create truncates an existing file or creates a new one; other handles may
            // still read it while this stream is open.
            return NewFileStream(filePath,
                FileMode.Create,
                FileAccess.ReadWrite,
                FileShare.Read);
        }

        public static FileStream OpenFileStream(string filePath)
        {
            return NewFileStream(filePath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read);
        }

        public static FileStream NewFileStream(string filePath,
                FileMode fileMode,
                FileAccess fileAccess,
                FileShare fileShare)
        { return new FileStream(filePath, fileMode, fileAccess, fileShare); }

        public static FileStream CreateExclusiveFileStream(string path,
                ExceptionFactory createException)
        {
            // FileShare.None keeps every other handle, readers included, from opening the file
            // until this stream is closed.
            return CreateCheckedFileStream(path,
                FileMode.Create,
                FileAccess.ReadWrite,
                FileShare.None,
                createException);
        }

        public static FileStream CreateCheckedFileStream(string path,
                FileMode fileMode,
                FileAccess fileAccess,
                FileShare fileShare,
                ExceptionFactory createException)
        {
            if (path == null)
                throw new ArgumentNullException("path", "Path cannot be null.");

            // Rejects paths whose shape names a directory: ".", "..", or a trailing separator,
            // separator plus "." or separator plus "..". The alternate separator is checked only
            // when it differs from the primary one. An empty path skips this test and goes to the
            // constructor, whose exception is not converted here.
            if (path.Length == 0 ||
                ((!path.Equals(".", StringComparison.OrdinalIgnoreCase)) &&
                (!path.Equals("..", StringComparison.OrdinalIgnoreCase)) &&
                (!path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase)) &&
                (!path.EndsWith(System.IO.Path.DirectorySeparatorChar+".", StringComparison.OrdinalIgnoreCase)) &&
                (!path.EndsWith(System.IO.Path.DirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase)) &&
                (System.IO.Path.DirectorySeparatorChar == System.IO.Path.AltDirectorySeparatorChar ||
                    ((!path.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase)) &&
                    (!path.EndsWith(System.IO.Path.AltDirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase)) &&
                    (!path.EndsWith(System.IO.Path.AltDirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase))))))
            {
                try
                { return new FileStream(path, fileMode, fileAccess, fileShare); }
                catch (DirectoryNotFoundException directoryNotFoundException)
                {
                    // Directory.Exists picks the message, separating a path that is a directory
                    // from one with a missing component.
                    if (Directory.Exists(path))
                    {
                        throw createException("Local path is not a file but a directory.",
                                  directoryNotFoundException);
                    }
                    else
                    {
                        throw createException("Local path is not a file path or a part of the path doesn't exists.",
                                  directoryNotFoundException);
                    }
                }
                catch (UnauthorizedAccessException unauthorizedAccessException)
                {
                    // Opening a directory as a file can report access denied on Windows, so the
                    // same probe separates that case from a real permission problem.
                    if (Directory.Exists(path))
                    {
                        throw createException("Local path is not a file but a directory.",
                                  unauthorizedAccessException);
                    }
                    else
                    {
                        throw createException("Local path is not a file path or you do not have permission to access it.",
                                  unauthorizedAccessException);
                    }
                }
            }
            else
            {
                // No open was attempted, so the factory receives a null inner exception.
                throw createException("Local path is not a file but a directory.", null);
            }
        }

        /// <summary>
        /// The message is a composite format string filled from args with invariant culture; the
        /// exception is returned to the caller, not thrown.
        /// </summary>
        public static Exception CreateDirectoryNotFoundException (string message, params object[] args)
        { return new DirectoryNotFoundException(string.Format(PathUtilities.InvariantCulture, message, args)); }

        public static Exception CreateFileNotFoundException (string message, params object[] args)
        { return new FileNotFoundException(string.Format(PathUtilities.InvariantCulture, message, args)); }

        public static Exception CreateIOException (string message, params object[] args)
        { return new IOException(string.Format(PathUtilities.InvariantCulture, message, args)); }

        public static Exception CreatePathTooLongException (string message, params object[] args)
        { return new PathTooLongException(string.Format(PathUtilities.InvariantCulture, message, args)); }

        public static void ApplyFileItemDateTimes (string path, FileItem fileSystemItem, FileItemDateTimeType fileTimeType)
        {
            // None skips all work, so no LocalFileItem is created.
            if (fileTimeType != FileItemDateTimeType.None)
            {
                LocalFileItem localFileInfo = new LocalFileItem(path);

                if ((fileTimeType & FileItemDateTimeType.CreationTime) != 0)
                {
                    // A null source time leaves the target's existing time untouched, so a
                    // requested flag for a time the item lacks has no effect.
                    if (fileSystemItem.CreationTime != null)
                        localFileInfo.SetCreationTime(fileSystemItem.CreationTime.Value);
                }
                if ((fileTimeType & FileItemDateTimeType.LastWriteTime) != 0)
                {
                    if (fileSystemItem.LastWriteTime != null)
                        localFileInfo.SetLastWriteTime(fileSystemItem.LastWriteTime.Value);
                }
                if ((fileTimeType & FileItemDateTimeType.LastAccessTime) != 0)
                {
                    if (fileSystemItem.LastAccessTime != null)
                        localFileInfo.SetLastAccessTime(fileSystemItem.LastAccessTime.Value);
                }                
            }
        }

        /// <summary>
        /// Lets callers choose the exception type thrown by CreateCheckedFileStream; innerException
        /// is null when the path was rejected before any open attempt.
        /// </summary>
        public delegate Exception ExceptionFactory(string message, Exception innerException);
    }
}
