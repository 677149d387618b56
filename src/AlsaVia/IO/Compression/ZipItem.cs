using AlsaVia.FileSystem;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using AlsaVia.IO.Compression;

namespace AlsaVia.IO.Compression
{
	/// <summary>
	/// Public wrapper over an ZipFileRecord. The wrapper object stays the same while the internal
	/// item behind it can be swapped, so references held by callers survive when a virtual entry
	/// becomes a real one.
	/// </summary>
	public class ZipItem : ArchiveItem
	{
		private ZipFileRecord internalItem;

		internal ZipFileRecord InternalItem
		{
			get
			{
				return internalItem;
			}
		}

		internal ZipItem ( ZipFileRecord value )
		{
			internalItem = value;
		}

		/// <summary>
		/// Swaps in a real item for a virtual placeholder. This is allowed only when the current
		/// item is virtual, the new one exists, and both share one tree node; otherwise the tree
		/// and the wrapper would no longer agree.
		/// </summary>
		private void MarkModified ()
		{
			// In immediate-update mode the directory stream is rebuilt at once, so the change
			// appears without an explicit save.
			internalItem.Context.Update ( internalItem, internalItem.Context.Archive.Unspanned ) ;
		}

		private void CheckPropertyCanBeSet ( string propertyName )
		{
			if ( internalItem.Context.Archive.IsDisposed ) { throw new ObjectDisposedException ( "ZipArchive", "ZipArchive object was disposed." ) ; }
			if ( internalItem.Context.Archive.IsReadOnly ) { throw new InvalidOperationException ( string.Format ( ZipArchive.InvariantCulture , "Cannot set the {0} property because the ZIP archive is not open for writing.", propertyName ) ) ; }
			if ( internalItem.IsDeleted ) { throw new InvalidOperationException ( string.Format ( ZipArchive.InvariantCulture , "Cannot set the {0} property because the item is deleted.", propertyName ) ) ; }
			if ( internalItem.IsRootDirectory ) { throw new InvalidOperationException ( string.Format ( ZipArchive.InvariantCulture , "Cannot set the {0} property of the root directory.", propertyName ) ) ; }
		}

		#region Base properties

		/// <summary>
		/// Gets whether the item is a root directory.
		/// </summary>
		public override bool IsRootDirectory
		{
			get
			{
				return internalItem.IsRootDirectory;
			}
		}

		/// <summary>
		/// Gets whether the item is deleted.
		/// </summary>
		public override bool IsDeleted
		{
			get
			{
				return internalItem.IsDeleted;
			}
		}

		/// <summary>
		/// Gets whether the item is encrypted.
		/// </summary>
		/// <remarks>
		/// If this property is true, <see cref="Open ()"/> method will attempt to decrypt
		/// the item with archive password.
		/// </remarks>
		public override bool IsEncrypted
		{
			get
			{
				return internalItem.IsEncrypted ;
			}
		}

		/// <summary>
		/// Gets the encryption algorithm used to encrypt the item.
		/// </summary>
		public override EncryptionAlgorithm EncryptionAlgorithm
		{
			get
			{
				return internalItem.EncryptionAlgorithm;
			}
		}

		/// <summary>
		/// Gets the type of the item.
		/// </summary>
		public override ArchiveItemType ItemType
		{
			get
			{
				return internalItem.ItemType;
			}
		}

		/// <summary>
		/// Gets whether the item is a file.
		/// </summary>
		/// <remarks>This property returns whether <see cref="ArchiveItem.ItemType"/> is <see cref="ArchiveItemType.File"/></remarks>
		public override bool IsFile
		{
			get
			{
				return internalItem.ItemType == ArchiveItemType.File;
			}
		}

		/// <summary>
		/// Gets whether the item is a directory.
		/// </summary>
		/// <remarks>This property returns whether <see cref="ArchiveItem.ItemType"/> is <see cref="ArchiveItemType.Directory"/></remarks>
		public override bool IsDirectory
		{
			get
			{
				return internalItem.ItemType == ArchiveItemType.Directory;
			}
		}

		/// <summary>
		/// Gets whether the item is a link.
		/// </summary>
		/// <remarks>This property returns whether <see cref="ArchiveItem.ItemType"/> is <see cref="ArchiveItemType.Link"/></remarks>
		public override bool IsLink
		{
			get
			{
				return internalItem.ItemType == ArchiveItemType.Link;
			}
		}

		/// <summary>
		/// Gets the item that a link item points to.
		/// </summary>
		public virtual string LinkTarget
		{
			get
			{
				return internalItem.LinkTarget;
			}
		}

		/// <summary>
		/// Gets Unix permissions of the item.
		/// </summary>
		public virtual int? UnixPermissions
		{
			get
			{
				return internalItem.UnixPermissions;
			}
		}

		/// <summary>
		/// Gets Unix user ID of the item owner.
		/// </summary>
		public virtual long? UnixOwnerId
		{
			get
			{
				return internalItem.UnixOwnerId;
			}
		}

		/// <summary>
		/// Gets Unix group ID of the item owner.
		/// </summary>
		public virtual long? UnixGroupId
		{
			get
			{
				return internalItem.UnixGroupId;
			}
		}

		/// <summary>
		/// Gets whether the item is an empty directory.
		/// </summary>
		public override bool IsEmptyDirectory
		{
			get
			{
				// A file never counts as an empty directory.
				return ( IsDirectory && internalItem.Context.Entries.GetItems ( internalItem.Path ).Count == 0 ) ;
			}
		}

		/// <summary>
		/// Gets the name of the item.
		/// </summary>
		public override string Name
		{
			get
			{
				return internalItem.Name;
			}
		}

		/// <summary>
		/// Gets the path to the item.
		/// </summary>
		public override string Path
		{
			get
			{
				return internalItem.Path;
			}
		}

		internal override string InternalPath
		{
			get
			{
				return internalItem.InternalPath ;
			}
		}

		/// <summary>
		/// Gets the length of the item.
		/// </summary>
		public override long Length
		{
			get
			{
				return internalItem.Length;
			}
		}

		/// <summary>
		/// Gets the compressed length of the item.
		/// </summary>
		public override long CompressedLength
		{
			get
			{
				return internalItem.CompressedLength ;
			}
		}

		/// <summary>
		/// Gets the compression method of the item.
		/// </summary>
		public override CompressionMethod CompressionMethod
		{
			get
			{
				return internalItem.CompressionMethod;
			}
		}

		/// <summary>
		/// Gets the CRC-32 checksum of the item.
		/// </summary>
		public override long Crc32
		{
			get
			{
				return internalItem.Crc32;
			}
		}

		/// <summary>
		/// Gets whether the item can be extracted with current compression method and archive version.
		/// </summary>
		public override bool CanExtract
		{
			get
			{
				// False is passed through unchanged; what it selects inside CanExtract is left to
				// that method.
				return internalItem.CanExtract ( false ) ;
			}
		}

		#endregion // Base properties

		#region Editable properties

		/// <summary>
		/// Gets or sets the last write time of the item.
		/// </summary>
		public override DateTime? LastWriteTime
		{
			get
			{
				return internalItem.LastWriteTime;
			}
			set
			{
				// BeginOperation runs before validation so that the checks and the write happen
				// inside one operation. EndOperation in the finally block releases it even when a
				// check throws.
				internalItem.Context.Archive.CheckIsBusy ( string.Format ( ZipArchive.InvariantCulture, "Cannot set the {0} property because another operation is pending.", "LastWriteTime" ) );
				try
				{
					CheckPropertyCanBeSet ( "LastWriteTime" ) ;
					// Null is stored as DateTime.MinValue because the internal field is not
					// nullable. Reading after setting null therefore returns MinValue, not null.
					internalItem.LastWriteTime = ( value ?? DateTime.MinValue );
					MarkModified ();
				}
				finally
				{
					internalItem.Context.Archive.SetIdle ();
				}
			}
		}

		/// <summary>
		/// Gets or sets the last access time of the item.
		/// </summary>
		/// <remarks>
		/// This property can be null, it is just a hint for a Windows version that wrote the archive.
		/// </remarks>
		public override DateTime? LastAccessTime
		{
			get
			{
				return internalItem.LastAccessTime ;
			}
			set
			{
				internalItem.Context.Archive.CheckIsBusy ( string.Format ( ZipArchive.InvariantCulture, "Cannot set the {0} property because another operation is pending.", "LastAccessTime" ) );
				try
				{
					CheckPropertyCanBeSet ( "LastAccessTime" ) ;
					// Unlike LastWriteTime, null is kept as it is here.
					internalItem.LastAccessTime = value;
					MarkModified ();
				}
				finally
				{
					internalItem.Context.Archive.SetIdle ();
				}
			}
		}

		/// <summary>
		/// Gets or sets the creation time of the item.
		/// </summary>
		/// <remarks>
		/// This property can be null, it is just a hint for a Windows version that wrote the archive.
		/// </remarks>
		public override DateTime? CreationTime
		{
			get
			{
				return internalItem.CreationTime ;
			}
			set
			{
				internalItem.Context.Archive.CheckIsBusy ( string.Format ( ZipArchive.InvariantCulture, "Cannot set the {0} property because another operation is pending.", "CreationTime" ) );
				try
				{
					CheckPropertyCanBeSet ( "CreationTime" ) ;
					internalItem.CreationTime = value;
					MarkModified ();
				}
				finally
				{
					internalItem.Context.Archive.SetIdle ();
				}
			}
		}

		/// <summary>
		/// Gets or sets the comment of the item.
		/// </summary>
		public override string Comment
		{
			get
			{
				return internalItem.Comment ;
			}
			set
			{
				internalItem.Context.Archive.CheckIsBusy ( string.Format ( ZipArchive.InvariantCulture, "Cannot set the {0} property because another operation is pending.", "Comment" ) );
				try
				{
					CheckPropertyCanBeSet ( "Comment" );
					internalItem.Comment = value;
					MarkModified ();
				}
				finally
				{
					internalItem.Context.Archive.SetIdle ();
				}
			}
		}

		#endregion // Editable properties

		#region Extraction methods

		/// <inheritdoc />
		[SuppressMessage ( "Microsoft.Reliability" , "CA2000:DisposeObjectsBeforeLosingScope" )]
		public override ArchiveOperationResult ExtractToStream ( Stream outputStream )
		{
			// All argument and state checks finish before BeginOperation, so a failed check never
			// leaves an operation open.
			if ( outputStream == null ) { throw new ArgumentNullException ( "outputStream", "Stream cannot be null." ); }
			if ( !outputStream.CanWrite ) { throw new InvalidOperationException ( "Output stream is not opened for writing." ) ; }
			if ( internalItem.Context.Archive.IsDisposed ) { throw new ObjectDisposedException ( "ZipArchive", "ZipArchive object was disposed.") ; }
			// The directory check comes before the file check so that directories get a message
			// pointing to ZipArchive.Extract. Links and other types get the general message.
			if ( IsDirectory ) { throw new InvalidOperationException ( string.Format ( ZipArchive.InvariantCulture , "Cannot extract directory to a stream ('{0}'). Use the ZipArchive.Extract method instead.", Path ) ) ; }
			if ( !IsFile ) { throw new InvalidOperationException ( string.Format ( ZipArchive.InvariantCulture , "Cannot extract item other than file to a stream ('{0}').", Path ) ) ; }
			if ( internalItem.IsDeleted ) { throw new InvalidOperationException ( "Item is already deleted." ) ; }
			internalItem.Context.Archive.CheckIsBusy ();
			try
			{
				return internalItem.Context.Archive.ExtractInternal ( this, outputStream ) ;
			}
			finally
			{
				internalItem.Context.Archive.SetIdle ();
			}
		}

		/// <inheritdoc />
		public override Byte [ ] ExtractToArray()
		{
			if ( internalItem.Context.Archive.IsDisposed ) { throw new ObjectDisposedException ( "ZipArchive", "ZipArchive object was disposed.") ; }
			if ( IsDirectory ) { throw new InvalidOperationException ( string.Format ( ZipArchive.InvariantCulture , "Cannot extract directory to a byte array ('{0}'). Use the ZipArchive.Extract method instead.", Path ) ) ; }
			if ( !IsFile ) { throw new InvalidOperationException ( string.Format ( ZipArchive.InvariantCulture , "Cannot extract item other than file to a byte array ('{0}').", Path ) ) ; }
			if ( internalItem.IsDeleted ) { throw new InvalidOperationException ( "Item is already deleted." ) ; }
			// Lengths above Int32.MaxValue cannot fit in a single array, so they are rejected
			// before the int cast below could overflow.
			if ( internalItem.Length > Int32.MaxValue ) { throw new InvalidOperationException ( "File is too large." ) ; }
			// The initial capacity is the expected length. Math.Max keeps a negative length from
			// the cast out of the constructor.
			using ( MemoryStream stream = new MemoryStream ( Math.Max ( 0, ( Int32 ) internalItem.Length ) ) )
			{
				internalItem.Context.Archive.CheckIsBusy ();
				try
				{
					internalItem.Context.Archive.ExtractInternal ( this, stream );
					// When the capacity matched the extracted size exactly, the internal buffer is
					// returned with no copy. Otherwise ToArray trims it. For example, a 10-byte
					// item whose buffer grew to 256 bytes returns a 10-byte copy.
					return ( stream.GetBuffer().Length == stream.Length ? stream.GetBuffer() : stream.ToArray() );
				}
				finally
				{
					internalItem.Context.Archive.SetIdle ();
				}
			}
		}

		/// <inheritdoc />
		public override ArchiveOperationResult ExtractToFile ( String targetFilePath )
		{
			if ( targetFilePath == null ) { throw new ArgumentNullException ( "targetFilePath", "Path cannot be null." ) ; }
			if ( targetFilePath.Trim().Length == 0 ) { throw new ArgumentException ( "Path cannot be empty." , "targetFilePath" ) ; }
			if ( internalItem.Context.Archive.IsDisposed ) { throw new ObjectDisposedException ( "ZipArchive", "ZipArchive object was disposed." ) ; }
			if ( IsDirectory ) { throw new InvalidOperationException ( string.Format ( ZipArchive.InvariantCulture , "Cannot extract directory to a file ('{0}'). Use the ZipArchive.Extract method instead.", Path ) ) ; }
			if ( !IsFile ) { throw new InvalidOperationException ( string.Format ( ZipArchive.InvariantCulture , "Cannot extract item other than file to a file ('{0}').", Path ) ) ; }
			if ( internalItem.IsDeleted ) { throw new InvalidOperationException ( "Item is already deleted." ) ; }
			// The path is made absolute before the operation starts, so a relative path is
			// resolved against the current directory at call time.
			targetFilePath = PathHelper.GetFullPath ( targetFilePath );
			internalItem.Context.Archive.CheckIsBusy ();
			try
			{
				return internalItem.Context.Archive.ExtractInternal ( this, targetFilePath ) ;
			}
			finally
			{
				internalItem.Context.Archive.SetIdle ();
			}
		}

		/// <inheritdoc />
		[SuppressMessage ( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
		public override ArchiveOperationResult ExtractToDirectory ( String targetDirectoryPath, SearchMode mode, OverwriteMode defaultActionOnExistingFiles )
		{
			if ( targetDirectoryPath == null ) { throw new ArgumentNullException ( "targetDirectoryPath", "Path cannot be null." ) ; }
			if ( targetDirectoryPath.Trim().Length == 0 ) { throw new ArgumentException ( "Path cannot be empty." , "targetDirectoryPath" ) ; }
			// The trailing true in the second check accepts extra values that the first check
			// would reject.
			Check.ValidateEnum ( mode, "mode" );
			Check.ValidateEnum ( defaultActionOnExistingFiles, "defaultActionOnExistingFiles", true );
			if ( internalItem.Context.Archive.IsDisposed ) { throw new ObjectDisposedException ( "ZipArchive", "ZipArchive object was disposed." ) ; }
			if ( internalItem.IsDeleted ) { throw new InvalidOperationException ( "Item is already deleted." ) ; }
			targetDirectoryPath = PathHelper.GetFullPath ( targetDirectoryPath );
			internalItem.Context.Archive.CheckIsBusy ();
			try
			{
				// Unlike the single-file methods, this accepts any item type, including
				// directories, and leaves the type handling to ExtractItems.
				return internalItem.Context.Archive.ExtractItem ( this, targetDirectoryPath, mode, defaultActionOnExistingFiles ) ;
			}
			finally
			{
				internalItem.Context.Archive.SetIdle ();
			}
		}

		#endregion // Extraction methods

		#region Modification methods

		/// <inheritdoc />
		public override ArchiveOperationResult Delete ( SearchMode mode, ArchiveSaveAction action )
		{
			Check.ValidateEnum ( mode, "mode" );
			Check.ValidateEnum ( action, "action" );
			if ( internalItem.Context.Archive.IsDisposed ) { throw new ObjectDisposedException ( "ZipArchive", "ZipArchive object was disposed." ) ; }
			if ( internalItem.Context.Archive.IsReadOnly ) { throw new InvalidOperationException ( "Cannot delete items because the ZIP archive is not open for writing." ) ; }
			if ( internalItem.IsDeleted ) { throw new InvalidOperationException ( "Item is already deleted." ) ; }
			internalItem.Context.Archive.CheckIsBusy ();
			try
			{
				return internalItem.Context.Archive.DeleteItem ( this, mode, action ) ;
			}
			finally
			{
				internalItem.Context.Archive.SetIdle ();
			}
		}

		/// <inheritdoc />
		[SuppressMessage ( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
		public override void Rename ( string newName )
		{
			if ( newName == null ) { throw new ArgumentNullException ( "newName", "Name cannot be null." ) ; }
			if ( newName.Length == 0 ) { throw new ArgumentException( "Name cannot be empty.", "newName" ) ; }
			// Invalid characters are taken from the archive options, so what counts as invalid
			// depends on the archive's configuration.
			if ( newName.IndexOfAny ( internalItem.Context.Archive.Options.invalidNameChars ) >= 0 ) { throw new ArgumentException ( "Name contains invalid character." , "newName" ) ; }
			if ( internalItem.Context.Archive.IsDisposed ) { throw new ObjectDisposedException ( "ZipArchive", "ZipArchive object was disposed." ) ; }
			if ( internalItem.Context.Archive.IsReadOnly ) { throw new InvalidOperationException ( "Cannot move or rename items because the ZIP archive is not open for writing." ) ; }
			if ( internalItem.IsDeleted ) { throw new InvalidOperationException ( "Item is already deleted." ) ; }
			if ( internalItem.IsRootDirectory ) { throw new InvalidOperationException ( "Cannot rename root directory." ) ; }
			internalItem.Context.Archive.CheckIsBusy();
			try
			{
				// Only the final name segment is replaced; the item stays in its parent directory.
				internalItem.Context.MoveItem ( this, ArchivePath.ReplaceName ( internalItem.RawPath, newName ) ) ;
			}
			finally
			{
				internalItem.Context.Archive.SetIdle ();
			}
		}

		#endregion // Modification methods

		#region Opening methods

		/// <inheritdoc />
		public override Stream Open ( string password )
		{
			if ( internalItem.Context.Archive.IsDisposed ) { throw new ObjectDisposedException ( "ZipArchive", "ZipArchive object was disposed." ) ; }
			if ( IsDirectory ) { throw new InvalidOperationException ( "Cannot open stream from a directory item." ) ; }
			if ( !IsFile ) { throw new InvalidOperationException ( "Cannot open stream from an item other than file." ) ; }
			if ( internalItem.IsDeleted ) { throw new InvalidOperationException ( "Item is already deleted." ) ; }
			// True once the stream has been handed back. From then on, the caller's stream owns
			// the pending operation and releases it on close. Before that point, the finally block
			// must release it.
			Boolean calledUnlocked = false;
			// BeginOperation is called with true here, unlike the other methods in this class.
			internalItem.Context.Archive.CheckIsBusy(true);
			try
			{
				// A password given explicitly, even an empty one, skips the archive password and
				// the prompt. Only null triggers the fallback.
				if ( IsEncrypted && password == null )
				{
					password = internalItem.Context.Archive.Password;
					// RequestPassword may still give null; that value is passed on as it is.
					if ( password == null ) { password = internalItem.Context.Archive.OnPasswordRequired ( null, Path , null, true ); }
				}
				Int64 length;
				Stream stream = internalItem.Context.Archive.DoWorkExtractCore ( this, null , password, true, out length );
				calledUnlocked = true;
				return stream;
			}
			finally
			{
				if ( !calledUnlocked ) { internalItem.Context.Archive.SetIdle(); }
			}
		}

		#endregion // Opening methods
	}
}
