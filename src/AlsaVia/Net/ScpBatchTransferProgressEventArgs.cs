/*
 * Carries a read-only snapshot of one batch SCP transfer step to event handlers. The constructor
 * copies the transfer state, the operation, both paths, the current file's length and modification
 * time, and three running counters (files processed, files transferred, bytes transferred), and
 * each property returns its field unchanged.
 */
using System;

namespace AlsaVia.Net
{
	[Serializable]
	public class ScpBatchTransferProgressEventArgs : EventArgs
	{
		private readonly ScpTransferState fState;
		private readonly ScpBatchTransferOperation fOperation;
		private readonly string fRemotePath;
		private readonly string fLocalPath;
		private readonly long fFileLength;
		private readonly DateTime fFileModified;
		private readonly int fFilesProcessed;
		private readonly int fFilesTrasferred;
		private readonly long fBytesTransferred;

		public ScpTransferState State
		{
			get { return this.fState; }
		}

		public ScpBatchTransferOperation Operation
		{
			get { return this.fOperation; }
		}

		public string RemotePath
		{
			get { return this.fRemotePath; }
		}

		public string LocalPath
		{
			get { return this.fLocalPath; }
		}

		public long CurrentFileLength
		{
			get { return this.fFileLength; }
		}

		public DateTime CurrentFileModified
		{
			get { return this.fFileModified; }
		}

		public int FilesProcessed
		{
			get { return this.fFilesProcessed; }
		}

		public int FilesTransferred
		{
			get { return this.fFilesTrasferred; }
		}

		public long BytesTransferred
		{
			get { return this.fBytesTransferred; }
		}

		/// <summary>
		/// Internal, so only code inside this assembly creates these arguments. Nothing is
		/// validated, so null paths or negative counts pass straight through to the properties.
		/// </summary>
		internal ScpBatchTransferProgressEventArgs(ScpTransferState state, ScpBatchTransferOperation operation, string remotePath, string localPath, long currentFileLength, DateTime currentFileModified, int filesProcessed, int filesTrans, long bytesTrans) {
			this.fState = state;
			this.fOperation = operation;
			this.fRemotePath = remotePath;
			this.fLocalPath = localPath;
			this.fFileLength = currentFileLength;
			this.fFileModified = currentFileModified;
			this.fFilesProcessed = filesProcessed;
			this.fFilesTrasferred = filesTrans;
			this.fBytesTransferred = bytesTrans;
		}
	}
}
