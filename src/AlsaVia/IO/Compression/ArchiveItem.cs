using AlsaVia.FileSystem;
using System;
using System.IO;

namespace AlsaVia.IO.Compression
{
	/// <summary>
	/// This is a base class for all archive items.
	/// </summary>
	public abstract class ArchiveItem : FileItem
	{
		/// <summary>
		/// Gets a value indicating whether this item is root directory.
		/// </summary>
		public abstract bool IsRootDirectory { get; }

		/// <summary>
		/// Gets a value indicating whether this item is deleted.
		/// </summary>
		public abstract bool IsDeleted { get; }

		/// <summary>
		/// Gets a value indicating whether the content of this item is encrypted
		/// and requires a password.
		/// </summary>
		public abstract bool IsEncrypted { get; }

		/// <summary>
		/// Gets the encryption algorithm used to encrypt the contnet of this item.
		/// Returns EncryptionAlgorithm.None if IsEncrypted is false;
		/// </summary>
		public abstract EncryptionAlgorithm EncryptionAlgorithm { get; }

		/// <summary>
		/// Gets the type of this item (file, directory or link).
		/// </summary>
		public abstract ArchiveItemType ItemType { get; }

		/// <summary>
		/// Gets a value indicating whether this item represents an empty directory
		/// (i.e. directory that does not contain any items).
		/// </summary>
		public abstract bool IsEmptyDirectory { get; }

		/// <summary>
		/// Gets a value indicating whether this item represents a link.
		/// </summary>
		public override bool IsLink { get { return false; } }

		/// <summary>
		/// Gets the internal path used to compare items of the same type.
		/// </summary>
		internal abstract string InternalPath { get; }

		/// <summary>
		/// Gets or sets the time the current file or directory item was last modified.
		/// </summary>
		public abstract DateTime? LastWriteTime { get; set; }

		/// <summary>
		/// Gets or sets the time the current file or directory item was last accessed.
		/// </summary>
		public abstract DateTime? LastAccessTime { get; set; }

		/// <summary>
		/// Gets or sets the time the current file or directory was created.
		/// </summary>
		public abstract DateTime? CreationTime { get; set; }

		/// <summary>
		/// Gets the original size of the content of this item before compression.
		/// </summary>
		public override long Length
		{
			get
			{
				// The base class has no size information, so this throws unless a derived item
				// overrides it.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Gets the size of the content of this item stored in the archive.
		/// Return -1 for directories.
		/// </summary>
		public abstract long CompressedLength { get; }

		/// <summary>
		/// Gets the compression method used to store the content of this item.
		/// Return CompressionMethod.None if the item is a directory.
		/// </summary>
		public abstract CompressionMethod CompressionMethod { get; }

		/// <summary>
		/// Gets the 32-bit cyclic redundancy check value (CRC-32) of the content of this item before compression.
		/// Returns 0 if item is a directory.
		/// </summary>
		public abstract long Crc32 { get; }

		/// <summary>
		/// Gets a value indicating whether the item can be extracted to any stream or file
		/// using any of the ExtractTo overloads (and the file extraction methods in derived classes).
		/// </summary>
		public abstract bool CanExtract { get; }

		/// <summary>
		/// Gets or sets the comment associated with this item.
		/// </summary>
		public abstract string Comment { get; set; }

		/// <summary>
		/// Extracts the content of this item to the specified stream.
		/// Returns the operation result.
		/// </summary>
		/// <param name="outputStream">The stream this item's content will be extracted to.</param>
		/// <returns>The operation result.</returns>
		public abstract ArchiveOperationResult ExtractToStream(Stream outputStream);

		/// <summary>
		/// Extracts the content of this item to an array of bytes.
		/// Returns the array of bytes with extracted content.
		/// </summary>
		public abstract byte[] ExtractToArray();

		/// <summary>
		/// Extracts the content of this item to a specified file.
		/// Directory components of this item will be ignored.
		/// If a file with identical path exists, it will be overwritten.
		/// Returns the operation result.
		/// </summary>
		/// <param name="targetFilePath">The path to extract this file to.</param>
		/// <returns>The operation result.</returns>
		public abstract ArchiveOperationResult ExtractToFile(string targetFilePath);

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>A string representation of this object.</returns>
		public override string ToString()
		{
			// The item's Path is shown as its text, for example in debuggers and list controls.
			return Path;
		}

		/// <summary>
		/// Extracts the content of this item to a specified directory.
		/// Returns the operation result.
		/// </summary>
		/// <param name="targetDirectoryPath">The path to extract directory to.</param>
		/// <returns>The operation result.</returns>
		public virtual ArchiveOperationResult ExtractToDirectory(string targetDirectoryPath)
		{
			// The single-argument form extracts only the current directory level, with default
			// action 0 on existing files.
			return ExtractToDirectory(targetDirectoryPath, SearchMode.Single, 0);
		}

		/// <summary>
		/// Extracts the content of this item to a specified directory.
		/// Returns the operation result.
		/// </summary>
		/// <param name="targetDirectoryPath">The path to extract directory to.</param>
		/// <param name="mode">The traversal mode used to extract child items.</param>
		/// <param name="defaultActionOnExistingFiles"></param>
		/// <returns>The operation result.</returns>
		[Obsolete("This method overload is obsolete. Please use the ExtractToDirectory(string, AlsaVia.FileSystem.SearchMode, AlsaVia.FileSystem.OverwriteMode) instead.")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual ArchiveOperationResult ExtractToDirectory(string targetDirectoryPath, ArchiveTraversalMode mode, ArchiveActionOnExistingFile defaultActionOnExistingFiles)
		{
			// The legacy traversal mode is converted to SearchMode, and the call is then passed to
			// the abstract overload.
			return ExtractToDirectory(targetDirectoryPath, EnumHelper.ToSearchMode(mode), EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles));
		}

		/// <summary>
		/// Extracts the content of this item to a specified directory.
		/// Returns the operation result.
		/// </summary>
		/// <param name="targetDirectoryPath">The path to extract directory to.</param>
		/// <param name="mode">The traversal mode used to extract child items.</param>
		/// <param name="defaultActionOnExistingFiles"></param>
		/// <returns>The operation result.</returns>
		public abstract ArchiveOperationResult ExtractToDirectory(string targetDirectoryPath, SearchMode mode, OverwriteMode defaultActionOnExistingFiles);

		/// <summary>
		/// Marks the item as deleted. The file will not be deleted until the archive is saved.
		/// If the item is a directory it is only recommended to use the full-featured overload of this method
		/// which allows to specify the traversal mode. Using this overload is equal to calling the full version
		/// with the SearchMode.Recurse value and ArchiveSaveAction.Auto:
		/// this means all child items will be recursively marked as deleted.
		/// </summary>
		public virtual ArchiveOperationResult Delete()
		{
			// By default a directory is deleted together with all of its children, and the save
			// action is left to Auto.
			return Delete(SearchMode.Recurse, ArchiveSaveAction.Auto);
		}

		/// <summary>
		/// Marks the item as deleted. The file will not be deleted until the archive is saved.
		/// If the item is a directory, all child items will be recursively marked as deleted.
		/// </summary>
		/// <param name="mode">The traversal mode used to mark child items as deleted, if current item is a directory.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[Obsolete("This method overload is obsolete. Please use the Delete(AlsaVia.FileSystem.SearchMode) instead.")]
		[System.ComponentModel.Browsable(false)]
		public virtual ArchiveOperationResult Delete(ArchiveTraversalMode mode)
		{
			// Converts the legacy traversal mode and uses ArchiveSaveAction.Auto.
			return Delete(EnumHelper.ToSearchMode(mode), ArchiveSaveAction.Auto);
		}

		/// <summary>
		/// Marks the item as deleted using specified action when saving the ZipArchive object.
		/// </summary>
		/// <param name="action">The action on archive save.</param>
		public virtual ArchiveOperationResult Delete(ArchiveSaveAction action)
		{
			// The traversal mode is always SelfWithChildren here; only the save action varies.
			return Delete(SearchMode.Recurse, action);
		}

		/// <summary>
		/// Marks the item as deleted. The file will not be deleted until the archive is saved.
		/// If the item is a directory, all child items will be recursively marked as deleted.
		/// </summary>
		/// <param name="mode">The traversal mode used to mark child items as deleted, if current item is a directory.</param>
		/// <param name="action">The action on archive save.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		[Obsolete("This method overload is obsolete. Please use the Delete(AlsaVia.FileSystem.SearchMode, AlsaVia.IO.Compression.ArchiveSaveAction) instead.")]
		public virtual ArchiveOperationResult Delete(ArchiveTraversalMode mode, ArchiveSaveAction action)
		{
			// Converts the legacy traversal mode and keeps the caller's save action.
			return Delete(EnumHelper.ToSearchMode(mode), action);
		}

		/// <summary>
		/// Marks the item as deleted using specified action when saving the ZipArchive object.
		/// </summary>
		/// <param name="mode">The traversal mode used to mark child items as deleted, if current item is a directory.</param>
		/// <param name="action">The action on archive save.</param>
		public abstract ArchiveOperationResult Delete(SearchMode mode, ArchiveSaveAction action);

		/// <summary>
		/// Renames this archive item.
		/// </summary>
		/// <param name="newName">The name of this item.</param>
		public abstract void Rename(string newName);

		/// <summary>
		/// Opens an unencrypted content stream of this archive item.
		/// </summary>
		/// <returns>The decompressed stream containing the contnet of this archive item.</returns>
		public virtual Stream Open()
		{
			// A null password means the content is opened without decryption.
			return Open(null);
		}

		/// <summary>
		/// Opens an encrypted content stream of this archive item.
		/// </summary>
		/// <param name="password">The password to unlock the encrypted stream.
		/// Pass null if the archive is not encrypted with a password.</param>
		/// <returns>The decompressed stream containing the content of this archive item.</returns>
		public abstract Stream Open(string password);

		/// <summary>
		/// Gets the underlying file LastWriteTime.
		/// </summary>
		protected override DateTime? GetLastWriteTime()
		{
			// These overrides expose the abstract time properties through the timestamp accessors
			// of the base class.
			return LastWriteTime;
		}

		/// <summary>
		/// Gets the underlying file LastAccessTime.
		/// </summary>
		protected override DateTime? GetLastAccessTime()
		{
			return LastAccessTime;
		}

		/// <summary>
		/// Gets the underlying file CreationTime.
		/// </summary>
		protected override DateTime? GetCreationTime()
		{
			return CreationTime;
		}
	}

	/// <summary>
	/// Describes the result of archive operation.
	/// </summary>
	[Serializable]
	public class ArchiveOperationResult
	{
		private int _filesAffected;
		private long _filesCompressedLength;
		private long _filesUncompressedLength;

		/// <summary>
		/// Gets the number of files affected by the operation.
		/// </summary>
		public int FilesAffected
		{
			get { return _filesAffected; }
			internal set { _filesAffected = value; }
		}

		/// <summary>
		/// Gets the total compressed size of files affected by the operation.
		/// </summary>
		public long FilesCompressedLength
		{
			get { return _filesCompressedLength; }
			internal set { _filesCompressedLength = value; }
		}

		/// <summary>
		/// Gets the total decompressed size of files affected by the operation.
		/// </summary>
		public long FilesUncompressedLength
		{
			get { return _filesUncompressedLength; }
			internal set { _filesUncompressedLength = value; }
		}

		internal void _Add(ArchiveOperationResult result)
		{
			// Adds another result's totals into this one, so per-item results can be combined into
			// an operation total.
			_filesAffected += result.FilesAffected;
			_filesCompressedLength += result.FilesCompressedLength;
			_filesUncompressedLength += result.FilesUncompressedLength;
		}
	}
}
