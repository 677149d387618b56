/*
 * Central table of user-facing exception message texts for the ZIP and compression code. They are
 * compile-time constants, so their text is built into each caller at compile time. Entries whose
 * text contains {0} are composite format strings and need exactly one argument through
 * string.Format before use.
 */
namespace AlsaVia.IO.Compression.Internal
{
    internal static class Resources
    {
        /// <summary>
        /// Messages for a disposed archive, a pending operation blocking the current one, and a
        /// read-only collection.
        /// </summary>
        public const string ObjectDisposed_ZipArchiveClosed = "ZipArchive object was disposed.";
        public const string InvalidOperation_AnotherOperationIsPending = "Another operation is pending.";
        public const string InvalidOperation_AnotherOperationIsPending_GetLinkTarget = "Cannot retrieve link target because another operation is pending.";
        public const string InvalidOperation_CollectionReadOnly = "Collection is read-only.";
        /// <summary>
        /// Name validation messages for an item name that is null, empty, or has a rejected
        /// character.
        /// </summary>
        public const string Argument_NameIsNull = "Name cannot be null.";
        public const string Argument_NameIsEmpty = "Name cannot be empty.";
        public const string Argument_InvalidNameChar = "Name contains invalid character.";
        /// <summary>
        /// Messages for a wrong password or a damaged archive structure or extra field.
        /// </summary>
        public const string CryptographicException_InvalidPasswordOrCorrupted = "Specified password is incorrect or encrypted data is corrupted.";
        public const string CryptographicException_InvalidArchive = "Invalid or corrupted ZIP archive.";
        public const string CryptographicException_InvalidExtraField = "Corrupted extra field in ZIP item header.";
        /// <summary>
        /// Messages for damaged compressed data, or for compressed data that ends early or has an
        /// inconsistent length.
        /// </summary>
        public const string CompressionFormatException_BrokenCompressedData = "Compressed data is corrupted.";
        public const string CompressionFormatException_DoesNotEndProperly = "Compressed data doesn't end properly or compressed length is invalid.";
        /// <summary>
        /// Property-setter refusals; {0} takes the name of the property being set.
        /// </summary>
        public const string InvalidOperation_SetArchiveReadOnly = "Cannot set the {0} property because the ZIP archive is not open for writing.";
        public const string InvalidOperation_SetItemPropertyDeleted = "Cannot set the {0} property because the item is deleted.";
        public const string InvalidOperation_SetRootPropertyNotAllowed = "Cannot set the {0} property of the root directory.";
        public const string InvalidOperation_SetPropertyAnotherOperationIsPending = "Cannot set the {0} property because another operation is pending.";
        /// <summary>
        /// Shrink is refused while another operation is still pending.
        /// </summary>
        public const string InvalidOperation_ShrinkArchiveAnotherOperationIsPending = "Cannot perform Shrink before closing the archive, because another operation is pending.";
        /// <summary>
        /// Extraction refusals for directories and non-file items, each for one target (stream,
        /// byte array or file); {0} names the refused item.
        /// </summary>
        public const string InvalidOperation_ExtractDirectoryStreamNotSupported = "Cannot extract directory to a stream ('{0}'). Use the ZipArchive.Extract method instead.";
        public const string InvalidOperation_ExtractDirectoryBytesNotSupported = "Cannot extract directory to a byte array ('{0}'). Use the ZipArchive.Extract method instead.";
        public const string InvalidOperation_ExtractFileToDirectoryNotSupported = "Cannot extract directory to a file ('{0}'). Use the ZipArchive.Extract method instead.";
        public const string InvalidOperation_ExtractItemOnlyNonDirectoriesNotSupported = "Cannot extract item other than file to a stream ('{0}').";
        public const string InvalidOperation_ExtractBytesItemOnlyNonDirectoriesNotSupported = "Cannot extract item other than file to a byte array ('{0}').";
        public const string InvalidOperation_ExtractFileItemOnlyNonDirectoriesNotSupported = "Cannot extract item other than file to a file ('{0}').";
        /// <summary>
        /// Deletion refusals by item type; {0} names the item.
        /// </summary>
        public const string InvalidOperation_DeleteFile_IncorrectType_IsDirectory = "Cannot delete file because it is a directory ('{0}').";
        public const string InvalidOperation_DeleteFile_IncorrectType_IsNotFile = "Cannot delete file because it is not a file ('{0}').";
        /// <summary>
        /// Refusals to add, create, delete, open, rename, move or save, mostly because the archive
        /// is not open for writing.
        /// </summary>
        public const string InvalidOperation_AddFile_SelfArchive = "Cannot add the file that represents the ZIP archive itself.";
        public const string InvalidOperation_AddFileToReadOnlyArchive = "Cannot add files because the ZIP archive is not open for writing.";
        public const string InvalidOperation_AddDirectoryToReadOnlyArchive = "Cannot create directory because the ZIP archive is not open for writing.";
        public const string InvalidOperation_DeleteToReadOnlyArchive = "Cannot delete items because the ZIP archive is not open for writing.";
        public const string InvalidOperation_CannotOpenDirectoryAsFile = "Cannot open stream from a directory item.";
        public const string InvalidOperation_CannotOpenNonFile = "Cannot open stream from an item other than file.";
        public const string InvalidOperation_CannotRenameRoot = "Cannot rename root directory.";
        public const string InvalidOperation_MoveItemToReadOnlyArchive = "Cannot move or rename items because the ZIP archive is not open for writing.";
        public const string InvalidOperation_CloseReadOnlyArchive = "Cannot save the ZIP archive because it is not open for writing.";
        /// <summary>
        /// Path and stream errors; in the path messages {0} takes the archive path or the external
        /// path that failed.
        /// </summary>
        public const string IO_ArchivePathNotFound = "Could not find a part of the archive path ('{0}').";
        public const string IO_ExternalPathNotFound = "Could not find a part of the external path ('{0}').";
        public const string IO_DirectoryPathNotFound = "Specified path is not a directory '{0}'.";
        public const string IO_OutputStreamIsNotOpenedForWriting = "Output stream is not opened for writing.";
        public const string IO_InputStreamIsNotOpenedForReading = "Input stream is not opened for reading.";
        /// <summary>
        /// Messages for an item that is already deleted and for a file that exceeds the size limit.
        /// </summary>
        public const string InvalidOperation_AlreadyDeleted = "Item is already deleted.";
        public const string IO_TooLargeFile = "File is too large.";
    }
}
