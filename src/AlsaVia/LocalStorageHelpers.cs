/*
 * Maps file paths into the app's local storage folder and opens or creates files there through the
 * Windows Storage API, blocking on each async call with AwaitResult. The core OpenStream turns a
 * StorageFileMode and StorageFileAccess into a FileAccessMode and a CreationCollisionOption,
 * checks the existing item through LocalFileItem, and creates the file when the mode allows. It
 * then wraps the opened IRandomAccessStream in a StorageFileStream. Failures inside that work go
 * through an ExceptionFactory, which by default produces an IOException.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using AlsaVia;
using AlsaVia.FileSystem;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace AlsaVia
{
    /// <summary>
    /// File system utility methods.
    /// </summary>
    static class LocalStorageHelpers
    {
        /// <summary>
        /// Created on the first OpenStream call that has no factory of its own, then reused.
        /// </summary>
        private static ExceptionFactory s_defaultExceptionFactory;

        // Gets the full local path of the file the stream was opened for.
        public static string GetStreamFullPath(Stream stream)
        {
            // Returns null for a stream that is not a StorageFileStream, has no file name, or has
            // a name starting with '['; such names are not treated as paths.
            StorageFileStream fileStream = stream as StorageFileStream;
            if ((fileStream != null) && (string.IsNullOrEmpty(fileStream.FileName) == false) &&
                (fileStream.FileName[0] != '['))
            {
                return ResolveLocalPath(fileStream.FileName);
            }
            return null;
        }

        public static string GetStreamFileName(Stream stream)
        {
            StorageFileStream fileStream = stream as StorageFileStream;
            if ((fileStream != null) && (string.IsNullOrEmpty(fileStream.FileName) == false) &&
                (fileStream.FileName[0] != '['))
            {
                return GetFileName(fileStream.FileName);
            }
            return null;
        }


        // Omits path in given filePath.
        public static string GetFileName(string path)
        {
            return System.IO.Path.GetFileName(path);
        }


        // Creates the next copy name.
        // If name ends with "[<index>]" sequence (optionally followed by the extension)
        // the index is incremented. Otherwise "[1]" is inserted before the extension.
        // Some examples:
        //  I:\File.txt => I:\File[1].txt
        //  I:\File[1].txt => I:\File[2].txt
        //  I:\File.[1] => I:\File.[2]
        //  I:\Copy of File[1].txt => I:\Copy of File[2].txt
        public static string GetNextCopyName(string fileName)
        {
            int primaryIndex;
            // The bracket branch needs at least four characters, as in "a[1]"; shorter names go
            // straight to the fallback.
            if (fileName.Length > 3)
            {
                int startIndex = fileName.LastIndexOf('[');
                // startIndex > 0 rules out a '[' in first place, and startIndex < Length - 2
                // leaves room for at least one digit and the ']'.
                if ((startIndex > 0) && (startIndex < (fileName.Length - 2)))
                {
                    startIndex++;
                    int endIndex = fileName.LastIndexOf(']');
                    if (endIndex > startIndex)
                    {
                        // The ']' must end the name or be followed by a dot. For "I:\File[1].txt",
                        // '[' is at 7, the digits start at 8, ']' is at 9 and a dot follows, so
                        // "1" parses and the result is "I:\File[2].txt".
                        if ((endIndex == fileName.Length - 1) || (fileName[endIndex + 1] == '.'))
                        {
                            int index;
                            // Bracket contents that are not a number or are negative fall through:
                            // "File[abc].txt" becomes "File[abc][1].txt", and "[-1]" is handled
                            // the same way.
                            if (CompatibilityHelpers.TryParseInt(fileName.Substring(startIndex, endIndex - startIndex), out index) &&
                                (index >= 0))
                            {
                                return string.Format(CompatibilityHelpers.InvariantCulture, "{0}{1}{2}",
                                    fileName.Substring(0, startIndex), index + 1, fileName.Substring(endIndex));
                            }
                        }
                    }
                }
            }

            primaryIndex = fileName.LastIndexOf('.');
            // nameStart is the index just after the last separator, or 0 if there is none. In
            // "I:\File.txt" the dot at 7 lies past nameStart 3, giving "I:\File[1].txt". Only the
            // last dot counts, so "a.tar.gz" becomes "a.tar[1].gz".
            int nameStart = fileName.LastIndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) + 1;
            // A dot at the start of the file name is not treated as an extension: ".txt" becomes
            // ".txt[1]". Nor is a dot in a folder name.
            if (primaryIndex > nameStart)
                return string.Format(CompatibilityHelpers.InvariantCulture, "{0}[1]{1}",
                        fileName.Substring(0, primaryIndex), fileName.Substring(primaryIndex));
            else
                return fileName + "[1]";
        }


        // Maps the path into the application's local folder.
        public static string ResolveLocalPath(string path)
        {
            // Dot-relative paths are first given a leading backslash, so NormalizePath treats them
            // as rooted and discards any ".." that would climb above the root; the backslash is
            // trimmed again afterwards. ".\x" becomes "\.\x", normalizes to "\x" and trims to "x",
            // and "..\..\x" also ends as "x".
            if (path.StartsWith("."))
            {
                path = System.IO.Path.Combine(CompatibilityHelpers.PrimarySeparator.ToString(), path);
                path = CompatibilityHelpers.NormalizePath(path, CompatibilityHelpers.PathSeparators, true, false);
                path = path.TrimStart(CompatibilityHelpers.PrimarySeparator);
            }
            else
            {
                // Other paths are normalized as given, dropping "." and folding "..". Path.Combine
                // then appends the result to the local folder path.
                path = CompatibilityHelpers.NormalizePath(path, CompatibilityHelpers.PathSeparators, true, false);
            }
            return System.IO.Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path,
                path);
        }



        // Returns true if path points to a file or a symbolic link to file.
        public static bool FileExists(string path)
        {
            // Both existence tests return false for a missing item; otherwise they go by the kind
            // flags of LocalFileItem.
            LocalFileItem localItem = new LocalFileItem(path);
            if (localItem.Exists == false)
                return false;
            else
                return localItem.IsFile;
        }

        // Returns true if path points to a directory or a symbolic link to directory.
        public static bool DirectoryExists(string path)
        {
            LocalFileItem localItem = new LocalFileItem(path);
            if (localItem.Exists == false)
                return false;
            else
                return localItem.IsDirectory;
        }

        // Creates directory. Does nothing if the directory already exists,
        // throws an exception if item exists and is not a directory. Throws exception if directory cannot be created.
        public static void CreateDirectory(string path)
        {
            LocalFileItem localItem = new LocalFileItem(path);
            if (localItem.Exists)
            {
                if (localItem.IsDirectory)
                {
                    return;
                }
                throw LocalStorageHelpers.CreateIOException("Item '{0}' exists and is not a directory.", path);
            }
            // The folder named localItem.Name is created inside the container folder that
            // LocalFileItem resolves. OpenIfExists keeps the call from failing if the folder
            // appeared after the existence check, and AwaitResult blocks until the call finishes.
            StorageFolder containingFolder = localItem.GetStorageFolder();
            containingFolder.CreateFolderAsync(localItem.Name, 
                CreationCollisionOption.OpenIfExists).AsTask().AwaitResult();
        }


        public static StorageFileStream OpenFile(string path)
        {
            // Create mode: an existing file is replaced by a newly created one, and a missing file
            // is created.
            return OpenStream(path, StorageFileMode.Create, StorageFileAccess.ReadWrite, StorageFileShare.Read);
        }

        public static StorageFileStream OpenReadOnly(string path)
        {
            // Open mode: a missing file fails with "does not exist".
            return OpenStream(path, StorageFileMode.Open, StorageFileAccess.Read, StorageFileShare.Read);
        }

        // Opens a file system stream using the default exception factory.
        public static StorageFileStream OpenStream(string path, StorageFileMode mode, StorageFileAccess access,
            StorageFileShare share)
        {
            if (s_defaultExceptionFactory == null)
                s_defaultExceptionFactory = CreateDefaultException;
            return LocalStorageHelpers.OpenStream(path, mode, access, share, s_defaultExceptionFactory);
        }

        /// <summary>
        /// Makes the same Create and ReadWrite choice as OpenFile, but failures go through the
        /// caller's factory.
        /// </summary>
        public static StorageFileStream OpenStream(string path, ExceptionFactory exceptionWrapper)
        {
            return LocalStorageHelpers.OpenStream(path, StorageFileMode.Create, StorageFileAccess.ReadWrite, StorageFileShare.Read,
                exceptionWrapper);
        }

        public static StorageFileStream OpenStream(string path, StorageFileMode mode, StorageFileAccess access,
            StorageFileShare share, ExceptionFactory exceptionWrapper)
        {
            LocalFileItem localItem = new LocalFileItem(path);
            FileAccessMode fileAccess = FileAccessMode.Read;
            CreationCollisionOption creationOption = CreationCollisionOption.GenerateUniqueName;

            // FileAccessMode offers only Read and ReadWrite, so write-only access opens as
            // ReadWrite.
            switch (access)
            {
                case StorageFileAccess.Write:
                case StorageFileAccess.ReadWrite:
                    fileAccess = FileAccessMode.ReadWrite;
                    break;
                case StorageFileAccess.Read:
                    fileAccess = FileAccessMode.Read;
                    break;
            }

            // This switch sets an initial collision option and rejects unsupported modes before
            // the try block. That ArgumentOutOfRangeException therefore reaches the caller
            // directly, not through exceptionWrapper.
            switch (mode)
            {
                case StorageFileMode.CreateNew:
                    creationOption = CreationCollisionOption.FailIfExists;
                    break;
                case StorageFileMode.Create:
                    creationOption = CreationCollisionOption.ReplaceExisting;
                    break;
                case StorageFileMode.Open:
                case StorageFileMode.Truncate:
                    creationOption = CreationCollisionOption.GenerateUniqueName;
                    break;
                case StorageFileMode.OpenOrCreate:
                case StorageFileMode.Append:
                    creationOption = CreationCollisionOption.OpenIfExists;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("mode", "Unsupported file mode.");
            }

            try
            {
            StorageFolder containingFolder = localItem.GetStorageFolder();
            // A null folder means the parent directory is missing. This FileNotFoundException,
            // like every exception in the try, is passed to exceptionWrapper, so by default it
            // becomes the inner exception of an IOException.
            if (containingFolder == null)
                throw LocalStorageHelpers.CreateMissingDirectoryException("Directory '{0}' does not exist.",
                    System.IO.Path.GetDirectoryName(path));

            StorageFile storageFile = null;
            // For an existing file: Create replaces it, Open to Append open it, and CreateNew fails.
            if (localItem.Exists)
            {
                // An existing directory at the path fails the StorageFile cast and is reported as
                // not a file.
                storageFile = localItem.GetStorageItem() as StorageFile;
                if (storageFile == null)
                    throw LocalStorageHelpers.CreateIOException("Item '{0}' is not a file.", path);

                switch (mode)
                {
                    case StorageFileMode.Create:
                        // The existing file is replaced by a new one.
                        storageFile = null;
                        break;
                    case StorageFileMode.Open:
                    case StorageFileMode.OpenOrCreate:
                    case StorageFileMode.Truncate:
                    case StorageFileMode.Append:
                        // OK, open existing file.
                        break;
                    default:
                        // Only CreateNew reaches this case for an existing file.
                        throw LocalStorageHelpers.CreateIOException("File '{0}' already exists.", path);
                }
            }

            if (storageFile == null)
            {
                // For a missing file: CreateNew, Create, OpenOrCreate and Append create it, while Open
                // and Truncate fail.
                switch (mode)
                {
                    case StorageFileMode.CreateNew:
                        creationOption = CreationCollisionOption.FailIfExists;
                        break;
                    case StorageFileMode.Create:
                        creationOption = CreationCollisionOption.ReplaceExisting;
                        break;
                    case StorageFileMode.OpenOrCreate:
                    case StorageFileMode.Append:
                        creationOption = CreationCollisionOption.OpenIfExists;
                        break;
                    default:
                        throw LocalStorageHelpers.CreateIOException("File '{0}' does not exist.", path);
                }

                // For Create on an existing file, storageFile was cleared above, and
                // ReplaceExisting makes this call overwrite that file.
                storageFile = containingFolder.CreateFileAsync(System.IO.Path.GetFileName(path),
                    creationOption).AsTask().AwaitResult();
            }

            // Opened with the access mapped earlier. StorageFileStream receives the raw stream
            // together with path, mode and access.
            IRandomAccessStream ras = storageFile.OpenAsync(fileAccess).AsTask().AwaitResult();
            return new StorageFileStream(ras, path, mode, access);
            }
            catch (Exception ex)
            {
                // The factory receives only the message and the original exception; whatever it
                // returns is thrown.
                throw exceptionWrapper(ex.Message, ex);
            }
        }


        /// <summary>
        /// These factories return the exception instead of throwing it, so callers write "throw
        /// CreateIOException(...)". Arguments are formatted with the invariant culture. The
        /// missing-directory factory also yields a FileNotFoundException, and CreateIOFailure
        /// builds the same IOException as CreateIOException.
        /// </summary>
        public static Exception CreateFileNotFoundException(string format, params object[] args)
        {
            return new FileNotFoundException(string.Format(CompatibilityHelpers.InvariantCulture,
                format, args));
        }

        public static Exception CreateMissingDirectoryException(string format, params object[] args)
        {
            return new FileNotFoundException(string.Format(CompatibilityHelpers.InvariantCulture,
                format, args));
        }

        public static Exception CreateIOException(string format, params object[] args)
        {
            return new IOException(string.Format(CompatibilityHelpers.InvariantCulture,
                format, args));
        }

        public static Exception CreateIOFailure(string format, params object[] args)
        {
            return new IOException(string.Format(CompatibilityHelpers.InvariantCulture,
                format, args));
        }


        // Setting date/times of local storage items is not supported; does nothing.
        internal static void SetItemDateTimes(string path, FileItem fileSystemItem,
            FileItemDateTimeType itemDateTimes)
        {
        }

        private static Exception CreateDefaultException(string message, Exception innerException)
        {
            return new IOException(message, innerException);
        }

        /// <summary>
        /// OpenStream uses this to turn any failure into the exception it throws, passing the
        /// failure's message and the original exception.
        /// </summary>
        public delegate Exception ExceptionFactory(string message, Exception innerException);
    }
}
