/*
 * Holds the state and progress counters of one file operation: the action kind, the item, local
 * and remote paths, per-file and overall byte counts, file counts, a rate and an opaque user
 * object. The static factories build the starting context for a transfer, a stream transfer, a
 * directory creation or a lock state, and each creates it with IsForSingleOperation set to true.
 * Action and IsForSingleOperation are fixed by the constructor, IsLocking changes only through
 * SetLocking, and Item only through AssignPaths. The counters are plain settable properties with
 * no checks, so callers must keep them consistent as work advances.
 */
using System;
using System.IO;

using AlsaVia.FileSystem;


namespace AlsaVia
{
    internal class TransferContext
    { 
        private bool isForSingleOperation;
        private bool isLocking;
        private FileTransferType action;
        private FileItem item;
        private string localPath;
        private string remotePath;
        /// <summary>
        /// Progress of the file currently in flight, kept apart from the whole-operation totals
        /// below.
        /// </summary>
        private long currentFileBytesTotal;
        private long currentFileBytesTransferred;
        private int filesTotal;
        private int filesProcessed;
        private int filesTransferred;
        /// <summary>
        /// Whole-operation byte totals. The class neither derives these from the per-file fields
        /// nor checks that processed or transferred bytes stay within BytesTotal.
        /// </summary>
        private long bytesTotal;
        private long bytesTransferred;
        private long bytesProcessed;
        private long bytesPerSecond;
        private object userState;
        
        
        public TransferContext(FileTransferType action, bool isForSingleOperation, bool isLocking)
        {
            Action    = action;
            IsForSingleOperation    = isForSingleOperation;
            IsLocking   = isLocking;
        }
        

        public bool IsForSingleOperation
        {
            get
            {
                return isForSingleOperation;
            }

            private set
            {
                isForSingleOperation = value;
            }
        }

        
        public bool IsLocking
        {
            get
            {
                return isLocking;
            }
            
            private set
            {
                isLocking = value;
            }
        }
        
        
        public FileTransferType Action
        {
            get
            {
                return action;
            }
            
            private set
            {
                action = value;
            }
        }


        public FileItem Item
        {
            get
            {
                return item;
            }
            
            private set
            {
                item = value;
			}
        }


        public string SourcePath
        {
            get
            {
                return Action == FileTransferType.Upload ? RemotePath : LocalPath;
            }
        }


        public string LocalPath
        {
            get
            {
                return localPath;
            }
            
            set
            {
                localPath = value;
			}
        }


        public string RemotePath
        {
            get
            {
                return remotePath;
            }
            
            set
            {
                remotePath = value;
			}
        }


        public long CurrentFileBytesTotal
        {
            get
            {
                return currentFileBytesTotal;
            }
            
            set
            {
                currentFileBytesTotal = value;
			}
        }


        public long CurrentFileBytesTransferred
        {
            get
            {
                return currentFileBytesTransferred;
            }
            
            set
            {
                currentFileBytesTransferred = value;
			}
        }

        
        public int FilesTotal
        {
            get
            {
                return filesTotal;
            }
            
            set
            {
                filesTotal = value;
			}
        }


        public int FilesProcessed
        {
            get
            {
                return filesProcessed;
            }
            
            set
            {
                filesProcessed = value;
			}
        }


        public int FilesTransferred
        {
            get
            {
                return filesTransferred;
            }
            
            set
            {
                filesTransferred = value;
			}
        }

        
        public long BytesTotal
        {
            get
            {
                return bytesTotal;
            }
        
            set
            {
                bytesTotal = value;
			}
        }


        public long BytesTransferred
        {
            get
            {
                return bytesTransferred;
            }
            
            set
            {
                bytesTransferred = value;
            }
        }


        public long BytesProcessed
        {
            get
            {
                return bytesProcessed;
            }
            
            set
            {
                bytesProcessed = value;
            }
        }


        public long BytesPerSecond
        {
            get
            {
                return bytesPerSecond;
            }
            
            set
            {
                bytesPerSecond = value;
            }
        }


        public object UserState
        {
            get
            {
                return userState;
            }
            
            set
            {
                userState = value;
            }
        }


        public bool IsUpload
        {
            get
            {
                return Action == FileTransferType.Upload;
            }
        }


        public bool IsDownload
        {
            get
            {
                return Action == FileTransferType.Download;
            }
        }


        public bool IsDelete
        {
            get
            {
                return Action == FileTransferType.Delete;
			}
        }


        /// <summary>
        /// Only CreateDirectory counts here; Delete and the transfer actions return false.
        /// </summary>
        public bool IsDirectoryOperation
        {
			get
			{
				return Action == FileTransferType.CreateDirectory;
			}
        }


        /// <summary>
        /// MemberwiseClone makes a shallow copy. The clone and the original share the same Item and
        /// UserState objects, so a change made inside one of those objects shows through both
        /// contexts.
        /// </summary>
        public TransferContext Clone()
        {
            return (TransferContext)MemberwiseClone();
        }
        

        /// <summary>
        /// Sets the item and both paths together; each factory that assigns paths calls this once,
        /// right after construction.
        /// </summary>
        public void AssignPaths(FileItem item, string remotePath, string localPath)
        {
            Item     = item;
            RemotePath  = remotePath;
            LocalPath   = localPath;
        }


        /// <summary>
        /// The only way to change IsLocking after construction.
        /// </summary>
        public void SetLocking(bool isLocking)
        {
            IsLocking = isLocking;
        }


        /// <summary>
        /// Builds a one-file context with locking on and FilesTotal 1. An upload takes its item
        /// from the local file. When localPath is null, it uses a SizedItem with no path or name
        /// and length -1 instead. Any other action builds a remote item named after the last
        /// segment of remotePath, also with length -1.
        /// </summary>
        public static TransferContext CreateTransfer(FileTransferType action, string remotePath, string localPath, char[] separators)
		{
		    TransferContext fileTransferStatus = new TransferContext(action, true, true);
		    
		    fileTransferStatus.FilesTotal = 1;

		    if (action == FileTransferType.Upload)
		    {
			    if (localPath == null)
			    {
				    fileTransferStatus.AssignPaths(SizedItem.CreateFile(null, null, -1), remotePath, localPath);
			    }
			    else
			    {
				    fileTransferStatus.AssignPaths(new LocalFileItem(localPath), remotePath, localPath);
			    }
		    }
		    else
		    {
			    string fileItemName = GetItemName(remotePath, separators);

			    fileTransferStatus.AssignPaths(SizedItem.CreateFile(remotePath, fileItemName, -1), remotePath, localPath);
		    }

		    // Copies the item's reported length into the per-file total once. A later change to
		    // the item's length is not picked up unless this is set again, as CreateFromStream
		    // does.
		    fileTransferStatus.CurrentFileBytesTotal = fileTransferStatus.Item.Length;

		    return fileTransferStatus;
		}


        /// <summary>
        /// Returns null for a null stream instead of throwing. The stream's full path from
        /// FileHelper, which may be null, becomes the local path passed to CreateTransfer.
        /// </summary>
        public static TransferContext CreateFromStream(FileTransferType action, string remotePath, Stream stream, char[] separators)
		{
		    if (stream == null)
		    {
			    return null;
		    }

		    string streamPath = FileHelper.GetStreamFullPath(stream);
		    
		    TransferContext fileTransferStatus = CreateTransfer(action, remotePath, streamPath, separators);
		    
			// Length is read only from seekable streams. The cast succeeds here because an upload
			// with a null local path always gets a SizedItem from CreateTransfer.
			if (action == FileTransferType.Upload && streamPath == null && stream.CanSeek)
		    {                
				(fileTransferStatus.Item as SizedItem).SetLength(stream.Length);
			    
			    // Needed because CreateTransfer copied the item's length before SetLength ran.
			    fileTransferStatus.CurrentFileBytesTotal = fileTransferStatus.Item.Length;
		    }

		    return fileTransferStatus;
		}


		/// <summary>
		/// Same as CreateRemoteEntry except that FilesTotal is set to 1. Both use
		/// FileTransferType.CreateDirectory with a null local path.
		/// </summary>
		public static TransferContext CreateRemoteDirectoryJob(string remotePath, char[] separators)
		{
			 TransferContext fileTransferStatus = new TransferContext(FileTransferType.CreateDirectory, true, true);
			 
		    string fileItemName = GetItemName(remotePath, separators);
		    
		    fileTransferStatus.AssignPaths(SizedItem.CreateDirectory(remotePath, fileItemName), remotePath, null);
		    
		    fileTransferStatus.FilesTotal = 1;

		    return fileTransferStatus;
		}


        /// <summary>
        /// Leaves FilesTotal at its default of 0, unlike CreateRemoteDirectoryJob.
        /// </summary>
        public static TransferContext CreateRemoteEntry(string remotePath, char[] separators)
		{
		    TransferContext fileTransferStatus = new TransferContext(FileTransferType.CreateDirectory, true, true);

		    string fileItemName = GetItemName(remotePath, separators);

		    fileTransferStatus.AssignPaths(SizedItem.CreateDirectory(remotePath, fileItemName), remotePath, null);

		    return fileTransferStatus;
		}


        /// <summary>
        /// IsLocking is the inverse of isUnlocked, so CreateLockState(true) yields IsLocking false.
        /// No item or paths are assigned, so Item, LocalPath and RemotePath stay null.
        /// </summary>
        public static TransferContext CreateLockState(bool isUnlocked)
        {     
            return new TransferContext((FileTransferType)(-1), true, !isUnlocked);
        }


		/// <summary>
		/// Returns the text after the last separator. With '/' as separator, "dir/sub/file.txt"
		/// gives "file.txt", "file.txt" alone is returned whole, and "dir/" gives an empty string.
		/// Null stays null, so the factories can pass a missing path through.
		/// </summary>
		private static string GetItemName(string path, char[] separators)
		{
			if (path == null)
			{
				return null;
			}
			
		    int i = path.LastIndexOfAny(separators);

		    if (i < 0)
		    {
			    return path;
		    }

		    return path.Substring(i + 1);
		}
	}
}
