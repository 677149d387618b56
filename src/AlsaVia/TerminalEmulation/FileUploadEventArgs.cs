/*
 * Lets an event handler choose what to upload next. Next validates and installs a readable source
 * stream with its file name, size and timestamp, marking the stream as owned so it is disposed
 * when later replaced or reset. Finish disposes any owned stream, clears all file details and sets
 * Action to const_2, while Reset disposes the stream and sets Action to const_0. Next and Finish
 * are accepted only while State is const_0.
 */
using System;
using System.IO;

namespace AlsaVia.TerminalEmulation
{
	/// <exclude/>
	class FileUploadEventArgs : EventArgs
	{
		internal FileUploadEventArgs(TransferState state, string fileName, long? length, DateTime? lastWriteTime, UploadAction action, long fileBytes, long filePosition, int usageCounter)
		{
			this.State = state;
			this.FileName = fileName;
			this.Length = length;
			this.LastWriteTime = lastWriteTime;
			this.Action = action;
			this.FileBytes = fileBytes;
		}
		public TransferState State { get; private set; }
		public string FileName { get; private set; }
		public UploadAction Action { get; private set; }
		internal long FileBytes { get; private set; }
		internal Stream InputStream { get; private set; }
		internal bool StreamOwner { get; private set; }
		internal long? Length { get; private set; }
		internal DateTime? LastWriteTime { get; private set; }

		/// <exclude/>
		public void Next(Stream source, string fileName, long? length, DateTime? lastWriteTime)
		{
			if (this.State != TransferState.const_0)
			{
				throw new InvalidOperationException("Next method is enabled for new file request only.");
			}
			if (source == null)
			{
				throw new ArgumentNullException("source", "Stream cannot be null.");
			}
			if (source.CanRead == false)
			{
				throw new ArgumentException("Stream is not readable.", "source");
			}
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName", "String cannot be null.");
			}
			if (fileName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "fileName");
			}
			// Names of 128 characters or more are rejected, so at most 127 are allowed; a
			// 128-character name throws here.
			if (fileName.Length >= 128)
			{
				throw new ArgumentException("File name is too long.", "fileName");
			}
			if (this.InputStream != null && this.StreamOwner == true)
			{
				this.InputStream.Dispose();
			}
			this.InputStream = source;
			// Unlike the download arguments, a stream given to Next is owned, so a later Finish,
			// Reset or Next disposes it.
			this.StreamOwner = true;
			this.FileName = fileName;
			this.Length = length;
			this.LastWriteTime = lastWriteTime;
			this.Action = UploadAction.const_1;
		}
		/// <exclude/>
		public void Finish()
		{
			if (this.State != TransferState.const_0)
			{
				throw new InvalidOperationException("Finish method is enabled for new file request only.");
			}
			if (this.InputStream != null && this.StreamOwner == true)
			{
				this.InputStream.Dispose();
			}
			this.InputStream = null;
			this.FileName = null;
			this.Length = null;
			this.LastWriteTime = null;
			this.Action = UploadAction.const_2;
		}
		/// <exclude/>
		public void Reset()
		{
			// Reset has no state check and leaves FileName, Length and LastWriteTime as they are.
			if (this.InputStream != null && this.StreamOwner == true)
			{
				this.InputStream.Dispose();
			}
			this.InputStream = null;
			this.Action = UploadAction.const_0;
		}
	}
}
