/*
 * Presents one archive entry as a public item by wrapping an ArchiveEntry header and passing most
 * property reads straight through to it. Property setters, extraction, deletion, renaming and
 * opening all follow the same pattern. Each first validates its arguments and the archive state.
 * It then brackets the real work, done by the archive or its context, between EnterOperation and
 * LeaveOperation. A setter turns a virtual header into a real one on its first change, and can
 * save to the central directory at once. ZipTree.Add uses ReplaceEntry to let an existing virtual
 * directory item take over the real header that is read later.
 */
using System;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia.Compression {
	/// <summary>
	/// Represents one item of a ZIP archive.
	/// </summary>
	public class ZipItem : ArchiveItem {
		/// <summary>
		/// The header every property reads and writes. After construction it changes only through
		/// ReplaceEntry, so the item and its tree node keep their identity when the header is
		/// swapped.
		/// </summary>
		private ArchiveEntry _header;


		#region Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="ZipItem"/> class.
		/// </summary>
		/// <param name="header">Item header.</param>
		internal ZipItem(ArchiveEntry header) {
			_header = header;
		}

		#endregion


		#region Internal members

		/// <summary>
		/// Exposes the header to ZipTree and the archive code. ZipTree reads Entry.Exists and
		/// Entry.InternalPath to decide whether to reuse, replace or index a node.
		/// </summary>
		internal ArchiveEntry Entry {
			get { return _header; }
		}


		/// <summary>
		/// Throws only when the header reports it cannot be extracted. The PKWARE case gets its own
		/// reason, and every other case shares one generic reason. The stream, array and Open paths
		/// pass null for targetPath, so the exception then carries no target.
		/// </summary>
		internal void EnsureExtractable(string targetPath) {
			if (!Entry.IsExtractable(false)) {
				string reason;
				if (Entry.UsesPkwareEncryption) {
					reason = "This file uses PKWARE's proprietary encryption algorithm.";
				} else {
					reason = "Compression method or encryption method is not supported.";
				}

				throw new ZipException(String.Concat("File cannot be extracted: ", reason),
					ArchiveProblemType.UnsupportedFeature, Path, targetPath);
			}
		}


		/// <summary>
		/// Three preconditions guard the swap: the current header must be virtual (not Exists), the
		/// new one must be real, and both must point to the same tree node. ZipTree.Add sets
		/// entry.Node to the existing node before calling, which lets a placeholder directory adopt
		/// the real header found later.
		/// </summary>
		internal void ReplaceEntry(ArchiveEntry entry) {
			if (_header.Exists) {
				throw new ZipException(
					"Cannot perform operation. Item already exist.",
					ArchiveProblemType.InternalError);
			}

			if (!entry.Exists) {
				throw new ZipException(
					"Cannot perform operation. Item is virtual.",
					ArchiveProblemType.InternalError);
			}

			if (_header.Node != entry.Node) {
				throw new ZipException(
					"Cannot perform operation. Items are not equivalent.",
					ArchiveProblemType.InternalError);
			}

			_header = entry;
		}


		/// <summary>
		/// Turns a virtual entry into a real one on its first change; real entries already are.
		/// </summary>
		private void CommitChange() {
			// Materialize runs only for a virtual header, so only the first change to a
			// placeholder item makes it real. Later changes skip this step.
			if (!_header.Exists) {
				_header.Materialize();
			}

			// With SaveImmediately set, every property change saves the central directory's local
			// entries at once. Otherwise the change stays only in the in-memory header.
			if (_header.Context.Archive.SaveImmediately) {
				_header.Context.CentralDirectory.SaveChanges(EntryLocation.Local);
			}
		}


		/// <summary>
		/// The checks run in a fixed order, so a disposed archive reports ObjectDisposedException
		/// before any read-only, deleted or root-directory message. The property name is only used
		/// in the message text.
		/// </summary>
		private void EnsureWritable(string propertyName) {
			if (_header.Context.Archive.IsDisposed) {
				throw new ObjectDisposedException("ZipArchive", "ZipArchive object was disposed.");
			}

			if (_header.Context.Archive.IsReadOnly) {
				throw new InvalidOperationException(String.Format(Localization.Culture,
					"Cannot set the {0} property because the ZIP archive is not open for writing.", propertyName));
			}

			if (_header.IsDeleted) {
				throw new InvalidOperationException(String.Format(Localization.Culture,
					"Cannot set the {0} property because the item is deleted.", propertyName));
			}

			if (_header.IsRootDirectory) {
				throw new InvalidOperationException(String.Format(Localization.Culture,
					"Cannot set the {0} property of the root directory.", propertyName));
			}
		}

		#endregion


		/// <inheritdoc/>
		public override Boolean IsRootDirectory {
			get { return _header.IsRootDirectory; }
		}


		/// <inheritdoc/>
		public override Boolean IsDeleted {
			get { return _header.IsDeleted; }
		}


		/// <inheritdoc/>
		public override Boolean IsEncrypted {
			get { return _header.IsEncrypted; }
		}


		/// <inheritdoc/>
		public override EncryptionAlgorithm EncryptionAlgorithm {
			get { return _header.EncryptionAlgorithm; }
		}


		/// <inheritdoc/>
		public override ArchiveItemType ItemType {
			get { return _header.ItemType; }
		}

		/// <inheritdoc/>
		public override Boolean IsFile {
			get { return _header.ItemType == ArchiveItemType.File; }
		}

		/// <inheritdoc/>
		public override Boolean IsDirectory {
			get { return _header.ItemType == ArchiveItemType.Directory; }
		}

		/// <inheritdoc/>
		public override Boolean IsLink {
			get { return _header.ItemType == ArchiveItemType.Link; }
		}


		/// <inheritdoc/>
		public virtual String LinkTarget {
			get { return _header.LinkTarget; }
		}


		/// <inheritdoc/>
		public virtual Int32? UnixPermissions {
			get { return _header.UnixPermissions; }
		}


		/// <inheritdoc/>
		public virtual Int64? UnixOwnerId {
			get { return _header.UnixOwnerId; }
		}


		/// <inheritdoc/>
		public virtual Int64? UnixGroupId {
			get { return _header.UnixGroupId; }
		}


		/// <inheritdoc/>
		public override Boolean IsEmptyDirectory {
			get {
				ZipTree.DirectoryNode directory = _header.Node as ZipTree.DirectoryNode;
				// Files and links have no DirectoryNode, so they give false. A directory is empty
				// only when its node has no children, and virtual subdirectories count as
				// children.
				return (directory != null) && (directory.ChildCount == 0);
			}
		}

		/// <inheritdoc/>
		public override String Name {
			get { return _header.Name; }
		}

		/// <inheritdoc/>
		public override String Path {
			get { return _header.Path; }
		}


		internal override String InternalPath {
			get { return _header.InternalPath; }
		}


		/// <inheritdoc/>
		public override Int64 Length {
			get { return _header.Length; }
		}

		/// <inheritdoc/>
		public override Int64 CompressedLength {
			get { return _header.CompressedLength; }
		}

		/// <inheritdoc/>
		public override CompressionMethod CompressionMethod {
			get { return _header.CompressionMethod; }
		}

		/// <inheritdoc/>
		public override Int64 Crc32 {
			get { return _header.Crc32; }
		}

		/// <inheritdoc/>
		public override Boolean CanExtract {
			// Uses the same test as EnsureExtractable, but returns false instead of throwing.
			get { return _header.IsExtractable(false); }
		}


		/// <inheritdoc/>
		public override DateTime? LastWriteTime {
			get { return _header.LastWriteTime; }
			set {
				// Every setter enters the archive operation first, passing the message to use if
				// another operation is pending. The finally block leaves the operation even when
				// EnsureWritable or CommitChange throws.
				_header.Context.Archive.EnterOperation(String.Format(
					Localization.Culture,
					"Cannot set the {0} property because another operation is pending.", "LastWriteTime"));

				try {
					EnsureWritable("LastWriteTime");
					// Unlike the other timestamps, null is stored as DateTime.MinValue here,
					// because the header's LastWriteTime is a plain DateTime. ZipTree compares
					// that value directly when it updates parent directories.
					_header.LastWriteTime = value ?? DateTime.MinValue;
					CommitChange();
				} finally {
					_header.Context.Archive.LeaveOperation();
				}
			}
		}
		/// <inheritdoc/>
		public override DateTime? LastAccessTime {
			get { return _header.LastAccessTime; }
			set {
				_header.Context.Archive.EnterOperation(String.Format(
					Localization.Culture,
					"Cannot set the {0} property because another operation is pending.", "LastAccessTime"));

				try {
					EnsureWritable("LastAccessTime");
					_header.LastAccessTime = value;
					CommitChange();
				} finally {
					_header.Context.Archive.LeaveOperation();
				}
			}
		}
		/// <inheritdoc/>
		public override DateTime? CreationTime {
			get { return _header.CreationTime; }
			set {
				_header.Context.Archive.EnterOperation(String.Format(
					Localization.Culture,
					"Cannot set the {0} property because another operation is pending.", "CreationTime"));

				try {
					EnsureWritable("CreationTime");
					_header.CreationTime = value;
					CommitChange();
				} finally {
					_header.Context.Archive.LeaveOperation();
				}
			}
		}


		/// <inheritdoc/>
		public override String Comment {
			get { return _header.Comment; }
			set {
				_header.Context.Archive.EnterOperation(String.Format(
					Localization.Culture,
					"Cannot set the {0} property because another operation is pending.", "Comment"));

				try {
					EnsureWritable("Comment");
					_header.Comment = value;
					CommitChange();
				} finally {
					_header.Context.Archive.LeaveOperation();
				}
			}
		}


		/// <inheritdoc/>
		public override ArchiveOperationResult ExtractToStream(Stream outputStream) {
			// Argument checks come before the disposed check. A null or read-only stream is
			// therefore reported even on a disposed archive.
			if (outputStream == null) {
				throw new ArgumentNullException("outputStream", "Stream cannot be null.");
			}

			if (!outputStream.CanWrite) {
				throw new InvalidOperationException("Output stream is not opened for writing.");
			}

			if (_header.Context.Archive.IsDisposed) {
				throw new ObjectDisposedException("ZipArchive", "ZipArchive object was disposed.");
			}

			if (IsDirectory) {
				throw new InvalidOperationException(String.Format(Localization.Culture,
					"Cannot extract directory to a stream ('{0}'). Use the ZipArchive.Extract method instead.", Path));
			}

			if (!IsFile) {
				throw new InvalidOperationException(String.Format(Localization.Culture,
					"Cannot extract item other than file to a stream ('{0}').", Path));
			}

			if (_header.IsDeleted) {
				throw new InvalidOperationException("Item is already deleted.");
			}

			// Unsupported items fail here, before EnterOperation, so no operation is left to
			// release on that path.
			EnsureExtractable(null);
			_header.Context.Archive.EnterOperation();

			try {
				return _header.Context.Archive.ExtractItemToStream(this, outputStream);
			} finally {
				_header.Context.Archive.LeaveOperation();
			}
		}


		/// <inheritdoc/>
		public override Byte[] ExtractToArray() {
			if (_header.Context.Archive.IsDisposed) {
				throw new ObjectDisposedException("ZipArchive", "ZipArchive object was disposed.");
			}

			if (IsDirectory) {
				throw new InvalidOperationException(String.Format(Localization.Culture,
					"Cannot extract directory to a byte array ('{0}'). Use the ZipArchive.Extract method instead.", Path));
			}

			if (!IsFile) {
				throw new InvalidOperationException(String.Format(Localization.Culture,
					"Cannot extract item other than file to a byte array ('{0}').", Path));
			}

			if (_header.IsDeleted) {
				throw new InvalidOperationException("Item is already deleted.");
			}

			// Int32.MaxValue is the largest length a byte array or MemoryStream can hold, and the
			// cast on the next line relies on this check.
			if (_header.Length > 0x7FFFFFFF) {
				throw new InvalidOperationException("File is too large.");
			}

			EnsureExtractable(null);
			// The capacity is preallocated to the expected length, so the buffer usually does not
			// grow. Math.Max keeps the capacity from going negative.
			using (MemoryStream stream = new MemoryStream(Math.Max(0, (Int32)_header.Length))) {
				_header.Context.Archive.EnterOperation();
				try {
					_header.Context.Archive.ExtractItemToStream(this, stream);
					// When the stream filled its buffer exactly, that buffer is returned without a
					// copy. For example, a Length of 1000 with 1000 bytes written returns the
					// buffer itself. If the buffer grew past the bytes written, ToArray copies
					// just the written part.
					if (stream.GetBuffer().Length == stream.Length) {
						return stream.GetBuffer();
					} else {
						return stream.ToArray();
					}
				} finally {
					_header.Context.Archive.LeaveOperation();
				}
			}
		}


		/// <inheritdoc/>
		public override ArchiveOperationResult ExtractToFile(String targetFilePath) {
			// Uses OverwriteMode.None as the default action for an existing target file.
			return ExtractToFile(targetFilePath, OverwriteMode.None);
		}


		/// <inheritdoc/>
		public ArchiveOperationResult ExtractToFile(
			String targetFilePath,
			OverwriteMode defaultActionOnExistingFiles) {

			if (targetFilePath == null) {
				throw new ArgumentNullException("targetFilePath", "Path cannot be null.");
			}

			// Paths made only of whitespace are rejected, just like empty ones.
			if (targetFilePath.Trim().Length == 0) {
				throw new ArgumentException("Path cannot be empty.", "targetFilePath");
			}

			ArgumentValidator.ValidateOverwriteMode(defaultActionOnExistingFiles, "defaultActionOnExistingFiles", true);

			if (_header.Context.Archive.IsDisposed) {
				throw new ObjectDisposedException("ZipArchive", "ZipArchive object was disposed.");
			}

			if (IsDirectory) {
				throw new InvalidOperationException(String.Format(Localization.Culture,
					"Cannot extract directory to a file ('{0}'). Use the ZipArchive.Extract method instead.", Path));
			}

			if (!IsFile) {
				throw new InvalidOperationException(String.Format(Localization.Culture,
					"Cannot extract item other than file to a file ('{0}').", Path));
			}

			if (_header.IsDeleted) {
				throw new InvalidOperationException("Item is already deleted.");
			}

			// The path is resolved to a full path before EnsureExtractable, so any extraction
			// error carries the absolute target. It is passed by ref, so ExtractItemToFile can
			// change it.
			targetFilePath = StreamHelper.GetFullPath(targetFilePath);
			EnsureExtractable(targetFilePath);
			_header.Context.Archive.EnterOperation();

			try {
				return _header.Context.Archive.ExtractItemToFile(this, ref targetFilePath, defaultActionOnExistingFiles);
			} finally {
				_header.Context.Archive.LeaveOperation();
			}
		}


		/// <inheritdoc/>
		public override ArchiveOperationResult ExtractToDirectory(
			String targetDirectoryPath,
			SearchMode mode,
			OverwriteMode defaultActionOnExistingFiles) {

			// Unlike the file, stream and array methods, this one accepts items of any type. The
			// search mode goes to ExtractItemToDirectory unchanged.
			if (targetDirectoryPath == null) {
				throw new ArgumentNullException("targetDirectoryPath", "Path cannot be null.");
			}

			if (targetDirectoryPath.Trim().Length == 0) {
				throw new ArgumentException("Path cannot be empty.", "targetDirectoryPath");
			}

			ArgumentValidator.ValidateSearchMode(mode, "mode");
			ArgumentValidator.ValidateOverwriteMode(defaultActionOnExistingFiles, "defaultActionOnExistingFiles", true);

			if (_header.Context.Archive.IsDisposed) {
				throw new ObjectDisposedException("ZipArchive", "ZipArchive object was disposed.");
			}

			if (_header.IsDeleted) {
				throw new InvalidOperationException("Item is already deleted.");
			}

			targetDirectoryPath = StreamHelper.GetFullPath(targetDirectoryPath);
			EnsureExtractable(targetDirectoryPath);
			_header.Context.Archive.EnterOperation();

			try {
				return _header.Context.Archive.ExtractItemToDirectory(this, targetDirectoryPath, mode, defaultActionOnExistingFiles);
			} finally {
				_header.Context.Archive.LeaveOperation();
			}
		}


		/// <inheritdoc/>
		public override ArchiveOperationResult Delete(SearchMode mode, ArchiveSaveAction action) {
			// Both enums are validated before any archive state is checked. The actual removal,
			// including how far mode reaches, is done by DeleteItem.
			ArgumentValidator.ValidateSearchMode(mode, "mode");
			ArchiveEnumValidator.ValidateSaveAction(action, "action");

			if (_header.Context.Archive.IsDisposed) {
				throw new ObjectDisposedException("ZipArchive", "ZipArchive object was disposed.");
			}

			if (_header.Context.Archive.IsReadOnly) {
				throw new InvalidOperationException("Cannot delete items because the ZIP archive is not open for writing.");
			}

			if (_header.IsDeleted) {
				throw new InvalidOperationException("Item is already deleted.");
			}

			_header.Context.Archive.EnterOperation();

			try {
				return _header.Context.Archive.DeleteItem(this, mode, action);
			} finally {
				_header.Context.Archive.LeaveOperation();
			}
		}


		/// <inheritdoc/>
		public override void Rename(String newName) {
			if (newName == null) {
				throw new ArgumentNullException("newName", "Name cannot be null.");
			}

			if (newName.Length == 0) {
				throw new ArgumentException("Name cannot be empty.", "newName");
			}

			// The invalid characters come from the archive options, not from the host file system.
			// These checks on the name run before the disposed check.
			if (newName.IndexOfAny(_header.Context.Archive.Options.InvalidFileNameChars) >= 0) {
				throw new ArgumentException("Name contains invalid character.", "newName");
			}

			if (_header.Context.Archive.IsDisposed) {
				throw new ObjectDisposedException("ZipArchive", "ZipArchive object was disposed.");
			}

			if (_header.Context.Archive.IsReadOnly) {
				throw new InvalidOperationException("Cannot move or rename items because the ZIP archive is not open for writing.");
			}

			if (_header.IsDeleted) {
				throw new InvalidOperationException("Item is already deleted.");
			}

			if (_header.IsRootDirectory) {
				throw new InvalidOperationException("Cannot rename root directory.");
			}

			_header.Context.Archive.EnterOperation();
			try {
				// The new path is built from OriginalPath with only its last name replaced, so the
				// item stays in the same parent. The move itself, including the tree update, is
				// done by the context.
				_header.Context.MoveItem(this, ZipPathHelper.ReplaceName(_header.OriginalPath, newName));
			} finally {
				_header.Context.Archive.LeaveOperation();
			}
		}


		/// <inheritdoc/>
		public override Stream Open(String password) {
			if (_header.Context.Archive.IsDisposed) {
				throw new ObjectDisposedException("ZipArchive", "ZipArchive object was disposed.");
			}

			if (IsDirectory) {
				throw new InvalidOperationException("Cannot open stream from a directory item.");
			}

			if (!IsFile) {
				throw new InvalidOperationException("Cannot open stream from an item other than file.");
			}

			if (_header.IsDeleted) {
				throw new InvalidOperationException("Item is already deleted.");
			}

			EnsureExtractable(null);

			// The operation is entered with true, and after a successful return it stays entered.
			// LeaveOperation runs here only when opening fails, which the completed flag tracks.
			Boolean completed = false;
			_header.Context.Archive.EnterOperation(true);
			try {
				Int64 localFileHeaderOffset;
				Stream result = null;
				if (IsEncrypted) {
					// The password is resolved in order: first the argument, then the archive's
					// Password, then a prompt through AskForPassword.
					if (password == null) {
						password = _header.Context.Archive.Password;
					}

					if (password == null) {
						password = _header.Context.Archive.AskForPassword(null, Path, null, true);
					}

					// Only wrong-password, corrupted-archive and CRC failures are retried, each
					// time with a new prompt. For example, a retry count of 2 allows three
					// attempts, and the third failure is rethrown. Any other ZipException is
					// rethrown at once.
					Int32 retryCount = _header.Context.Archive.Options.MaxPasswordRetryCount;

					while (result == null) {
						try {
							result = _header.Context.Archive.OpenItemStream(this, null, password, true, false, out localFileHeaderOffset);
						} catch (ZipException ex) {
							if ((retryCount > 0) && ((ex.ProblemType == ArchiveProblemType.IncorrectPasswordOrCorruptedData) ||
								(ex.ProblemType == ArchiveProblemType.CorruptedArchive) ||
								(ex.ProblemType == ArchiveProblemType.CrcCheckFailed))) {
								password = _header.Context.Archive.AskForPassword(ex, Path, null, true);
								retryCount--;
								continue;
							}
							throw;
						}
					}
				} else {
					// An unencrypted item gets a single attempt with no retry, and the password
					// argument is passed through unchanged.
					result = _header.Context.Archive.OpenItemStream(this, null, password, true, false, out localFileHeaderOffset);
				}
				completed = true;
				return result;
			} finally {
				if (!completed) {
					_header.Context.Archive.LeaveOperation();
				}
			}
		}
	}
}
