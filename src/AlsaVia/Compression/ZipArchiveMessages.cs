/*
 * Collects fixed English error texts for ZIP archive work as string constants in a sealed class
 * that cannot be instantiated. Callers read them through the type name. Texts holding {0} are
 * composite format strings with one placeholder, which a single argument fills, such as a property
 * name, item path or option value. The rest are complete sentences used as they stand. Because
 * each member is const, its value is copied into the code that uses it when that code is built, so
 * edits take effect only after rebuilding the callers.
 */
using System.IO;

namespace AlsaVia.Compression
{
	internal sealed class ZipArchiveMessages
	{
		/// <summary>
		/// The texts from here to the blank line cover disposal, pending operations, read-only
		/// collections, name checks, passwords, corrupted data and operations refused for the
		/// current archive state.
		/// </summary>
		public const string ArchiveDisposedMessage = "ZipArchive object was disposed.";
		public const string OperationPendingMessage = "Another operation is pending.";
		public const string LinkTargetPendingMessage = "Cannot retrieve link target because another operation is pending.";
		public const string ReadOnlyCollectionMessage = "Collection is read-only.";
		public const string NameNullMessage = "Name cannot be null.";
		public const string NameEmptyMessage = "Name cannot be empty.";
		public const string NameInvalidCharMessage = "Name contains invalid character.";
		public const string IncorrectPasswordMessage = "Specified password is incorrect or encrypted data is corrupted.";
		/// <summary>
		/// This text contains no braces, so it reads the same whether it is used directly or passed
		/// through string.Format.
		/// </summary>
		public const string PasswordEncodingMessage = "Specified password cannot be encoded using the current charset. Use only English letters, numbers and ASCII special characters like !@#$%. Alternatively, you can set Options.PasswordEncoding to handle encoding issue, but other programs would probably not be able to decrypt the file.";
		public const string InvalidArchiveMessage = "Invalid or corrupted ZIP archive.";
		public const string CorruptedExtraFieldMessage = "Corrupted extra field in ZIP item header.";
		public const string CorruptedCompressedDataMessage = "Compressed data is corrupted.";
		public const string CompressedLengthMessage = "Compressed data doesn't end properly or compressed length is invalid.";
		/// <summary>
		/// The four SetProperty texts take the property name as {0}. Keep exactly that placeholder,
		/// because string.Format throws FormatException for an index with no matching argument; for
		/// example, {1} with one argument fails.
		/// </summary>
		public const string SetPropertyNotWritableMessage = "Cannot set the {0} property because the ZIP archive is not open for writing.";
		public const string SetPropertyDeletedItemMessage = "Cannot set the {0} property because the item is deleted.";
		public const string SetPropertyRootMessage = "Cannot set the {0} property of the root directory.";
		public const string SetPropertyPendingMessage = "Cannot set the {0} property because another operation is pending.";
		public const string ShrinkPendingMessage = "Cannot perform Shrink before closing the archive, because another operation is pending.";
		/// <summary>
		/// The extract texts come in stream, byte-array and file forms for both directories and
		/// non-file items, and each wraps its single {0} slot in quotes or parentheses.
		/// </summary>
		public const string ExtractDirectoryToStreamMessage = "Cannot extract directory to a stream ('{0}'). Use the ZipArchive.Extract method instead.";
		public const string ExtractDirectoryToBytesMessage = "Cannot extract directory to a byte array ('{0}'). Use the ZipArchive.Extract method instead.";
		public const string ExtractDirectoryToFileMessage = "Cannot extract directory to a file ('{0}'). Use the ZipArchive.Extract method instead.";
		public const string ExtractNonFileToStreamMessage = "Cannot extract item other than file to a stream ('{0}').";
		public const string ExtractNonFileToBytesMessage = "Cannot extract item other than file to a byte array ('{0}').";
		public const string ExtractNonFileToFileMessage = "Cannot extract item other than file to a file ('{0}').";
		public const string DeleteFileIsDirectoryMessage = "Cannot delete file because it is a directory ('{0}').";
		public const string DeleteFileIsNotFileMessage = "Cannot delete file because it is not a file ('{0}').";
		public const string AddArchiveItselfMessage = "Cannot add the file that represents the ZIP archive itself.";
		public const string AddFilesNotWritableMessage = "Cannot add files because the ZIP archive is not open for writing.";
		public const string CreateDirectoryNotWritableMessage = "Cannot create directory because the ZIP archive is not open for writing.";
		public const string DeleteItemsNotWritableMessage = "Cannot delete items because the ZIP archive is not open for writing.";
		public const string OpenStreamDirectoryMessage = "Cannot open stream from a directory item.";
		public const string OpenStreamNonFileMessage = "Cannot open stream from an item other than file.";
		public const string RenameRootMessage = "Cannot rename root directory.";
		public const string MoveRenameNotWritableMessage = "Cannot move or rename items because the ZIP archive is not open for writing.";
		public const string SaveNotWritableMessage = "Cannot save the ZIP archive because it is not open for writing.";

		/// <summary>
		/// The texts after the blank line cover paths, stream direction, deleted items, size
		/// limits, disallowed options and unsupported archive kinds. Only the three path texts and
		/// the ActionOnExistingFiles text take a {0} argument.
		/// </summary>
		public const string ArchivePathNotFoundMessage = "Could not find a part of the archive path ('{0}').";
		public const string ExternalPathNotFoundMessage = "Could not find a part of the external path ('{0}').";
		public const string PathNotDirectoryMessage = "Specified path is not a directory '{0}'.";
		public const string OutputNotWritableMessage = "Output stream is not opened for writing.";
		public const string InputNotReadableMessage = "Input stream is not opened for reading.";
		public const string ItemAlreadyDeletedMessage = "Item is already deleted.";
		public const string FileTooLargeMessage = "File is too large.";
		/// <summary>
		/// If an enum value is passed as {0}, string.Format writes its member name; for example,
		/// OverwriteAll appears inside the quotes.
		/// </summary>
		public const string ExistingFilesActionNotAllowedMessage = "ActionOnExistingFiles '{0}' is not allowed when using non-file streams.";
		public const string MultidiskNotSupportedMessage = "Multidisk archives are not supported.";
		public const string ProprietaryEncryptionMessage = "This file uses PKWARE's proprietary encryption algorithm.";

		/// <summary>
		/// The private constructor blocks instances, since the class only holds constants, which
		/// are read without an instance.
		/// </summary>
		private ZipArchiveMessages()
		{
		}
	}
}
