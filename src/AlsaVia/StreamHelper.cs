using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    /// <summary>
    /// Local file system operations helpers.
    /// </summary>
    static class StreamHelper
    {
        #region Get Path

        /// <summary>
        /// Get <paramref name="stream"/> file path.
        /// </summary>
        /// <param name="stream">Stream.</param>
        /// <returns>Returns file path.<br />
        /// Path is null if file name is empty, or stream is not file stream.</returns>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Method is still relatively simple.")]
        public static string GetStreamFullPath(Stream stream)
        {
            // A name starting with '[' is not treated as a path. FileStream reports a bracketed
            // placeholder name when it was not opened from a path, so such streams yield null here
            // instead of a resolved path.
            if (stream is FileStream fileStream && !string.IsNullOrEmpty(fileStream.Name) && (fileStream.Name[0] != '['))
            {
                // This can throw ArgumentException for a name Path.GetFullPath does not support.
                return GetFullPathSafe(fileStream.Name);
            }
            return null;
        }

        /// <summary>
        /// Get <paramref name="stream"/> file name.
        /// </summary>
        /// <param name="stream">Stream.</param>
        /// <returns>Returns file name.<br />
        /// Name is null if file name is empty, or stream is not file stream.</returns>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Method is still relatively simple.")]
        public static string GetStreamFileName(Stream stream)
        {
            // Same filter as GetStreamFullPath: a non-file stream, an empty name or a bracketed
            // name all give null.
            if (stream is FileStream fileStream && !string.IsNullOrEmpty(fileStream.Name) && (fileStream.Name[0] != '['))
            {
                return GetFileName(fileStream.Name);
            }
            return null;
        }

        /// <summary>
        /// Gets name of local file from <paramref name="path"/>.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <returns>Returns file name without file path.</returns>
        public static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// Appends file name suffix to already existing file name, which is not available.
        /// </summary>
        /// <param name="path">Path to local file.</param>
        /// <returns>Modified path to file, which should be available (without file name conflict).</returns>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Method is still relatively simple.")]
        public static string GetIndexedFileName(string path)
        {
            // An existing index needs at least a base character, '[', a digit and ']', so shorter
            // paths skip straight to appending "[1]". Only the string changes; the disk is not
            // checked, so the returned path may still exist. Example: "report[2].txt" becomes
            // "report[3].txt".
            if (path.Length > 3)
            {
                int suffix1pos = path.LastIndexOf('[');
                // A '[' at index 0 has no base name before it, so it is not taken as an index.
                if (suffix1pos > 0)
                {
                    if (suffix1pos < path.Length - 2)
                    {
                        // From here on suffix1pos points at the first character after '['.
                        ++suffix1pos;
                        int suffix1epos = path.LastIndexOf(']');
                        // The closing bracket must follow at least one character of the index.
                        if (suffix1epos > suffix1pos)
                        {
                            // The index must end the path or sit right before the extension dot.
                            // Otherwise, as in "a[2]b.txt", it is treated as part of the name.
                            if (suffix1epos == path.Length - 1 || path[suffix1epos + 1] == '.')
                            {
                                // A negative or unparsable index counts as no index. For example,
                                // "a[-1]" becomes "a[-1][1]".
                                if (PathChars.TryParse(path.Substring(suffix1pos, suffix1epos - suffix1pos), out int suffixValue) && suffixValue >= 0)
                                {
                                    // The text before the number and from ']' onward is kept, so
                                    // only the number changes.
                                    return string.Format(PathChars.Culture, "{0}{1}{2}", path.Substring(0, suffix1pos), suffixValue + 1, path.Substring(suffix1epos));
                                }
                            }
                        }
                    }
                }
            }
            // The index goes before the last dot of the file name, so "report.txt" becomes
            // "report[1].txt". With extStart > nameStart, a name such as ".profile", whose only
            // dot is first, becomes ".profile[1]".
            int nameStart = path.LastIndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) + 1;
            int extStart = path.LastIndexOf('.');
            if (extStart > nameStart)
            {
                return string.Format(PathChars.Culture, "{0}[1]{1}", path.Substring(0, extStart), path.Substring(extStart));
            }
            // When there is no extension, the suffix goes at the end: "README" becomes
            // "README[1]".
            return path + "[1]";
        }

        /// <summary>
        /// Get <paramref name="path"/> in absolute format.<br />
        /// <para>This method is similar to calling <see cref="Path.GetFullPath(string)">Path.GetFullPath</see> from .NET API,
        /// but unlike that method, following exceptions will be replaced by <see cref="ArgumentException"/> instance:</para>
        /// <para><list type="bullet">
        /// <item><see cref="NotSupportedException"/> exception.</item>
        /// </list></para>
        /// </summary>
        /// <param name="path">File or directory path.</param>
        /// <returns>Path in absolute format.</returns>
        public static string GetFullPathSafe(string path)
        {
            // Only NotSupportedException is mapped to ArgumentException. Other exceptions from
            // Path.GetFullPath, such as PathTooLongException, propagate unchanged.
            try
            {
                return Path.GetFullPath(path);
            }
            catch (NotSupportedException)
            {
                throw new ArgumentException("Unsupported path format.", nameof(path));
            }
        }
        #endregion

        #region File / Directory Check Exist

        /// <summary>
        /// Determines whether the specified <paramref name="path"/> refers to an existing file on the file system.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>True if <paramref name="path"/>  refers to a existing file, or false otherwise.</returns>
        public static bool FileExists(
            string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Determines whether the specified <paramref name="path"/> refers to an existing directory on the file system.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>True if <paramref name="path"/>  refers to a existing directory, or false otherwise.</returns>
        public static bool DirectoryExists(
            string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Creates directory with given <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Path.</param>
        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
        #endregion

        #region File Open / Create

        /// <summary>
        /// Creates <see cref="FileStream"/> instance for reading and writing after existing file is truncated or 
        /// new file is created with given <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Local path.</param>
        /// <returns>Returns <see cref="FileStream"/> instance for reading and writing after existing file is truncated or 
        /// new file is created.</returns>
        public static FileStream CreateNewFileStream(string path)
        {
            // FileShare.Read lets other readers open the file while this stream writes. Other
            // writers are refused.
            return OpenFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
        }

        /// <summary>
        /// Opens <see cref="FileStream"/> instance for reading given <paramref name="path"/>, 
        /// failing if <paramref name="path"/> does not exists or <paramref name="path"/> refers to directory.
        /// </summary>
        /// <param name="path">Local path.</param>
        /// <returns>Returns <see cref="FileStream"/> instance.</returns>
        public static FileStream OpenReadFileStream(string path)
        {
            return OpenFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Opens a <see cref="FileStream"/> instance on the specified <paramref name="path"/>, with the specified <paramref name="mode"/>,
        /// <paramref name="access"/>, and <paramref name="share"/> options.
        /// </summary>
        /// <param name="path">Local path.</param>
        /// <param name="mode">File mode.</param>
        /// <param name="access">File access.</param>
        /// <param name="share">File share.</param>
        /// <returns>Returns <see cref="FileStream"/> instance.</returns>
        public static FileStream OpenFileStream(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return new FileStream(path, mode, access, share);
        }

        /// <summary>
        /// Creates <see cref="FileStream"/> instance for writing after existing file is truncated or 
        /// new file is created with given <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Local path.</param>
        /// <param name="createException"><see cref="ExceptionFactory"/> delegate, which create exception.</param>
        /// <returns>Returns <see cref="FileStream"/> instance for writing after existing file is truncated or 
        /// new file is created.</returns>
        public static FileStream CreateExclusiveFileStream(string path, ExceptionFactory createException)
        {
            // FileShare.None makes the open exclusive: no other handle can read or write until
            // this stream is closed. Access is ReadWrite even though only writing is described.
            return OpenFileStreamChecked(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, createException);
        }

        /// <summary>
        /// Opens a <see cref="FileStream"/> instance on the specified <paramref name="path"/>, with the specified <paramref name="mode"/>,
        /// <paramref name="access"/>, and <paramref name="share"/> options.
        /// </summary>
        /// <param name="path">Local path.</param>
        /// <param name="mode">File mode.</param>
        /// <param name="access">File access.</param>
        /// <param name="share">File share.</param>
        /// <param name="createException"><see cref="ExceptionFactory"/> delegate, which create exception.</param>
        /// <returns>Returns <see cref="FileStream"/> instance.</returns>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Method is still relatively simple.")]
        public static FileStream OpenFileStreamChecked(string path, FileMode mode, FileAccess access, FileShare share, ExceptionFactory createException)
        {
            // Checked first because path.Length below would otherwise throw
            // NullReferenceException.
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path), "Path cannot be null.");
            }
            // An empty path skips the directory-syntax test and goes straight to the FileStream
            // constructor, which rejects it with its own ArgumentException. That exception is not
            // passed through createException.
            if (path.Length > 0)
            {
                // This rejects paths that can only name a directory, using syntax alone and
                // without touching the disk: ".", "..", a trailing separator, or a trailing
                // separator followed by "." or "..". The alternate-separator checks are skipped
                // when both separator characters are the same.
                if (
                    (!path.Equals(".", StringComparison.OrdinalIgnoreCase)) &&
                    (!path.Equals("..", StringComparison.OrdinalIgnoreCase)) &&
                    (!path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase)) &&
                    (!path.EndsWith(Path.DirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase)) &&
                    (!path.EndsWith(Path.DirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase)) &&
                    (
                        (Path.DirectorySeparatorChar == Path.AltDirectorySeparatorChar) ||
                        ((!path.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase)) &&
                        (!path.EndsWith(Path.AltDirectorySeparatorChar + ".", StringComparison.OrdinalIgnoreCase)) &&
                        (!path.EndsWith(Path.AltDirectorySeparatorChar + "..", StringComparison.OrdinalIgnoreCase))
                        )
                    )
                )
                {
                    FileStream strm;
                    // Only DirectoryNotFoundException and UnauthorizedAccessException go through
                    // createException. Others, such as FileNotFoundException or IOException from a
                    // sharing violation, propagate as thrown.
                    try
                    {
                        strm = new FileStream(path, mode, access, share);
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        // Directory.Exists is consulted only after the open fails. It separates a
                        // path that is really a directory from one whose parent is missing.
                        throw createException(Directory.Exists(path) ?
                            "Local path is not a file but a directory." :
                            "Local path is not a file path or a part of the path doesn't exists.", ex);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // Opening an existing directory as a file raises
                        // UnauthorizedAccessException. The same directory test therefore separates
                        // that case from a real permission failure.
                        throw createException(Directory.Exists(path) ?
                            "Local path is not a file but a directory." :
                            "Local path is not a file path or you do not have permission to access it.", ex);
                    }
                    return strm;
                }
                // Reached only for directory-style syntax. No open was attempted, so there is no
                // inner exception to pass.
                throw createException("Local path is not a file but a directory.", null);
            }

            // This repeats the open-and-translate block above for the empty path, so the same two
            // exception types are mapped the same way.
            FileStream strmX;
            try
            {
                strmX = new FileStream(path, mode, access, share);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw createException(Directory.Exists(path) ?
                    "Local path is not a file but a directory." :
                    "Local path is not a file path or a part of the path doesn't exists.", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw createException(Directory.Exists(path) ?
                    "Local path is not a file but a directory." :
                    "Local path is not a file path or you do not have permission to access it.", ex);
            }
            return strmX;
        }
        #endregion

        #region Exception Create

        /// <summary>
        /// Creates <see cref="DirectoryNotFoundException"/>.
        /// </summary>
        /// <param name="format">A string that contains format items.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <returns>Returns <see cref="DirectoryNotFoundException"/>.</returns>
        public static Exception NewDirectoryNotFoundException(string format, params object[] args)
        {
            // Messages are formatted with PathChars.Culture, and args must match the format items
            // in format. No inner exception is attached.
            return new DirectoryNotFoundException(
                string.Format(
                    PathChars.Culture,
                    format,
                    args));
        }

        /// <summary>
        /// Creates <see cref="FileNotFoundException"/>.
        /// </summary>
        /// <param name="format">A string that contains format items.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <returns>Returns <see cref="FileNotFoundException"/>.</returns>
        public static Exception NewFileNotFoundException(string format, params object[] args)
        {
            return new FileNotFoundException(
                string.Format(
                    PathChars.Culture,
                    format,
                    args));
        }

        /// <summary>
        /// Creates <see cref="IOException"/>.
        /// </summary>
        /// <param name="format">A string that contains format items.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <returns>Returns <see cref="IOException"/>.</returns>
        public static Exception NewIOException(string format, params object[] args)
        {
            return new IOException(
                string.Format(
                    PathChars.Culture,
                    format,
                    args));
        }

        /// <summary>
        /// Creates <see cref="PathTooLongException"/>.
        /// </summary>
        /// <param name="format">A string that contains format items.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <returns>Returns <see cref="PathTooLongException"/>.</returns>
        public static Exception NewPathTooLongException(string format, params object[] args)
        {
            return new PathTooLongException(
                string.Format(
                    PathChars.Culture,
                    format,
                    args));
        }
        #endregion

        #region Delegates

        /// <summary>
        /// Defines method signature, what will be called when exception is about to occur 
        /// when accessing file system, and this create exception. Common behavior is to replace system 
        /// exception with different exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Original exception, which occurred when accessing file system.</param>
        /// <returns>Returns new exception.</returns>
        public delegate Exception ExceptionFactory(
            string message,
            Exception innerException);
        #endregion

        #region File System Operations

        /// <summary>
        /// Sets existing file creation time on file represented by <paramref name="fileSystemItem"/> instance from file system to <paramref name="localFileToChange"/>.
        /// </summary>
        /// <param name="localFileToChange">Path to existing file, which file time to change.</param>
        /// <param name="fileSystemItem">Instance of existing <see cref="FileItem"/> instance.</param>
        /// <param name="itemDateTimes">Date and time, which date times to change.</param>
        public static void ApplyFileItemDateTimes(string localFileToChange, FileItem fileSystemItem, FileItemDateTimeType itemDateTimes)
        {
            // None does nothing, so no LocalFileItem is created and the file is not touched.
            if (itemDateTimes != FileItemDateTimeType.None)
            {
                // Each requested flag is applied on its own, in the order creation, write, then
                // access.
                LocalFileItem localFile = new LocalFileItem(localFileToChange);
                if ((itemDateTimes & FileItemDateTimeType.CreationTime) != FileItemDateTimeType.None)
                {
                    // A source item without a creation time leaves the local file's current value
                    // in place, even when the flag is set. The same applies to the other two times
                    // below.
                    if (fileSystemItem.CreationTime != null)
                    {
                        localFile.SetCreationTime(fileSystemItem.CreationTime.Value);
                    }
                }
                if ((itemDateTimes & FileItemDateTimeType.WriteTime) != FileItemDateTimeType.None)
                {
                    if (fileSystemItem.LastWriteTime != null)
                    {
                        localFile.SetLastWriteTime(fileSystemItem.LastWriteTime.Value);
                    }
                }
                if ((itemDateTimes & FileItemDateTimeType.AccessTime) != FileItemDateTimeType.None)
                {
                    if (fileSystemItem.LastAccessTime != null)
                    {
                        localFile.SetLastAccessTime(fileSystemItem.LastAccessTime.Value);
                    }
                }
            }
        }
        #endregion
    }
}
