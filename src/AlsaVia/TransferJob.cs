/*
 * Holds the state of one operation: its action, the file item and local and remote paths it works
 * on, and progress counters for the current file and the whole job. Static factories build the
 * common kinds of job. Where the item is not a local file, its name is the last segment of the
 * remote path and its length is -1, since the size is not known in advance. Callers update the
 * counters as work proceeds. Clone gives a shallow copy that shares the Item and UserState
 * references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia
{
	class TransferJob
	{
		public TransferJob(FileTransferType action, bool isForSingleOperation, bool isLocking)
		{
			this.Action = action;
			this.IsForSingleOperation = isForSingleOperation;
			this.IsLocking = isLocking;
		}

		public bool IsForSingleOperation
		{
			get;
			private set;
		}

		public bool IsLocking
		{
			get;
			private set;
		}

		public FileTransferType Action
		{
			get;
			private set;
		}

		public FileItem Item
		{
			get;
			private set;
		}

		/// <summary>
		/// Uploads act on the remote path, as do deletion and listing when there is no local path;
		/// every other action acts on the local path.
		/// </summary>
		public string ActivePath
		{
			get
			{
				if (this.Action == FileTransferType.Upload || ((this.IsDeletion || this.IsListing) && this.LocalPath == null))
				{
					return this.RemotePath;
				}
				return this.LocalPath;
			}
		}

		public string LocalPath
		{
			get;
			set;
		}

		public string RemotePath
		{
			get;
			set;
		}

		public long CurrentFileBytesTotal
		{
			get;
			set;
		}

		public long CurrentFileBytesTransferred
		{
			get;
			set;
		}

		public int FilesTotal
		{
			get;
			set;
		}

		public int FilesProcessed
		{
			get;
			set;
		}

		public int FilesTransferred
		{
			get;
			set;
		}

		public long BytesTotal
		{
			get;
			set;
		}

		public long BytesTransferred
		{
			get;
			set;
		}

		public long BytesProcessed
		{
			get;
			set;
		}

		public long BytesPerSecond
		{
			get;
			set;
		}

		public object UserState
		{
			get;
			set;
		}

		public bool IsUpload
		{
			get
			{
				return (this.Action == FileTransferType.Upload);
			}
		}

		public bool IsDownload
		{
			get
			{
				return (this.Action == FileTransferType.Download);
			}
		}

		public bool IsDeletion
		{
			get
			{
				return (this.Action == FileTransferType.Delete);
			}
		}

		public bool IsListing
		{
			get
			{
				return (this.Action == FileTransferType.List);
			}
		}

		public TransferJob Clone()
		{
			return (TransferJob)this.MemberwiseClone();
		}

		public void SetPaths(FileItem item, string remotePath, string localPath)
		{
			this.Item = item;
			this.RemotePath = remotePath;
			this.LocalPath = localPath;
		}

		public void SetLocking(bool isLocking)
		{
			this.IsLocking = isLocking;
		}

		public static TransferJob Create(FileTransferType action, string remotePath, string localPath, char[] separators)
		{
			// Jobs from this factory cover a single file, hence the single-operation and locking
			// flags and a file total of one.
			TransferJob argument = new TransferJob(action, true, true);
			argument.FilesTotal = 1;
			if (action == FileTransferType.Upload)
			{
                // An upload without a local path gets a placeholder item with no path or name and
                // a length of -1; CreateFromStream relies on this when it casts the item to
                // PathFileItem.
                if (localPath != null)
                    argument.SetPaths(new LocalFileItem(localPath), remotePath, localPath);
                else
                    argument.SetPaths(PathFileItem.CreateFile(null, null, -1L), remotePath, localPath);
			}
			else
			{
				argument.SetPaths(PathFileItem.CreateFile(remotePath, TransferJob.GetFileName(remotePath, separators), -1L), remotePath, localPath);
			}
			// Copies the item's length, so every non-upload job starts with -1 here.
			argument.CurrentFileBytesTotal = argument.Item.Length;
			return argument;
		}

		public static TransferJob CreateFromStream(FileTransferType action, string remotePath, Stream stream, char[] separators)
		{
			if (stream == null)
			{
				return null;
			}
			string name = StreamHelper.GetFileName(stream);
			TransferJob argument = TransferJob.Create(action, remotePath, name, separators);
			// Only an unnamed, seekable upload stream can supply a length here; a stream with a
			// name was already given a LocalFileItem by Create.
			if (action == FileTransferType.Upload && name == null && stream.CanSeek)
			{
				((PathFileItem)argument.Item).SetLength(stream.Length);
				argument.CurrentFileBytesTotal = argument.Item.Length;
			}
			return argument;
		}

		public static TransferJob CreateDeletion(string path, char[] separators)
		{
			// Both of these factories build a List job on a directory item for the path, with no
			// local path, so ActivePath yields the remote path; only CreateDeletion also sets a
			// file total of one.
			TransferJob argument = new TransferJob(FileTransferType.List, true, true);
			argument.SetPaths(PathFileItem.CreateDirectory(path, TransferJob.GetFileName(path, separators)), path, null);
			argument.FilesTotal = 1;
			return argument;
		}

		public static TransferJob CreateDeletionItem(string path, char[] separators)
		{
			TransferJob argument = new TransferJob(FileTransferType.List, true, true);
			argument.SetPaths(PathFileItem.CreateDirectory(path, TransferJob.GetFileName(path, separators)), path, null);
			return argument;
		}

		public static TransferJob CreateIdle(bool noLocking)
		{
			// Locking is the inverse of noLocking.
			return new TransferJob(FileTransferType.Scan, true, !noLocking);
		}

		/// <summary>
		/// Returns the text after the last separator: "a/b/c.txt" gives "c.txt", a path with no
		/// separator is returned whole, and "a/b/" gives an empty string.
		/// </summary>
		static string GetFileName(string path, char[] separators)
		{
			if (path == null)
			{
				return null;
			}
			int separatorIndex = PathHelper.LastIndexOfSeparator(path, separators);
			if (separatorIndex < 0)
			{
				return path;
			}
			return path.Substring(separatorIndex + 1);
		}
	}
}
