/*
 * Carries the details of one incoming file to an event handler and records the handler's decision.
 * Accept installs a caller-supplied writable target stream and sets Action to
 * DownloadAction.const_1, while Decline drops any stream and sets Action to const_0. ReadContent
 * returns bytes from the FileContent given at construction, or null when none was given.
 */
using System;
using System.IO;

namespace AlsaVia.TerminalEmulation
{
	/// <exclude/>
	class FileDownloadEventArgs : EventArgs
	{
		FileContent ContainingClass;

		internal FileDownloadEventArgs(TransferState state, FileContent channel, string fileName, long? length, DateTime? lastWriteTime, DownloadAction action, long fileBytes, long filePosition, int usageCounter)
		{
			this.ContainingClass = channel;
			this.State = state;
			this.FileName = fileName;
			this.Length = length;
			this.LastWriteTime = lastWriteTime;
			this.Action = action;
			this.FileBytes = fileBytes;
		}
		public TransferState State { get; private set; }
		public string FileName { get; private set; }
		public long? Length { get; private set; }
		public DateTime? LastWriteTime { get; private set; }
		public DownloadAction Action { get; private set; }
		internal long FileBytes  { get; private set; }
		internal Stream OutputStream { get; private set; }
		internal bool StreamOwner { get; private set; }
		internal bool WaitForExecution { get; set; }
		/// <exclude/>
		public void Accept(Stream target)
		{
			// Accept is allowed only while State is const_0; the stream checks follow so a bad
			// target is rejected before any state changes.
			if (this.State != TransferState.const_0)
			{
				throw new InvalidOperationException("Accept method is enabled for new file request only.");
			}
			if (target == null)
			{
				throw new ArgumentNullException("target", "Stream cannot be null.");
			}
			if (target.CanWrite == false)
			{
				throw new ArgumentException("Stream is not writable.", "target");
			}
			// A stream this object owns is disposed before being replaced; a caller-supplied
			// target is never owned, so StreamOwner is cleared and the caller keeps responsibility
			// for disposing it.
			if (this.OutputStream != null && this.StreamOwner == true)
			{
				this.OutputStream.Dispose();
			}
			this.StreamOwner = false;
			this.OutputStream = target;
			this.Action = DownloadAction.const_1;
		}
		/// <exclude/>
		public void Decline()
		{
			if (this.OutputStream != null && this.StreamOwner == true)
			{
				this.OutputStream.Dispose();
			}
			this.OutputStream = null;
			this.Action = DownloadAction.const_0;
		}
		public byte[] ReadContent()
		{
			if (this.ContainingClass != null)
			{
				return this.ContainingClass.method_10();
			}
			return null;
		}
	}
}
