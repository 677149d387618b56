using System;
using System.IO;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Progress of an XMODEM/YMODEM transfer, raised by FileTransfers.TransferProgressChanged.
	/// </summary>
	public class FileTransferProgressChangedEventArgs : EventArgs
	{
		internal FileTransferProgressChangedEventArgs(CharsetSlot state, string fileName, long? length, DateTime? lastWriteTime, long transferredBytes)
		{
			switch (state)
			{
				case CharsetSlot.G0: State = FileTransferProgressState.FileTransferring; break;
				case CharsetSlot.G1: State = FileTransferProgressState.DataBlockTransferred; break;
				case CharsetSlot.G2: State = FileTransferProgressState.FileTransferred; break;
				default: State = FileTransferProgressState.TransferCompleted; break;
			}
			FileName = fileName;
			Length = length;
			LastWriteTime = lastWriteTime;
			TransferredBytes = transferredBytes;
		}

		public FileTransferProgressState State { get; private set; }
		public string FileName { get; private set; }
		public long? Length { get; private set; }
		public DateTime? LastWriteTime { get; private set; }
		public long TransferredBytes { get; private set; }
	}

	/// <summary>
	/// What the XMODEM/YMODEM protocols report to their handler at each step.
	/// </summary>
	internal abstract class FileTransferStepEventArgs : EventArgs
	{
		protected FileTransferStepEventArgs(CharsetSlot state, string fileName, long? length, DateTime? lastWriteTime, long fileBytes)
		{
			State = state;
			FileName = fileName;
			Length = length;
			LastWriteTime = lastWriteTime;
			FileBytes = fileBytes;
		}

		public CharsetSlot State { get; private set; }
		public string FileName { get; protected set; }
		public long? Length { get; protected set; }
		public DateTime? LastWriteTime { get; protected set; }
		public long FileBytes { get; private set; }
	}

	/// <summary>
	/// Raised by the sending protocol: G0 asks for the next file (Next) or the end of the batch
	/// (Finish); G1 a block was sent, G2 a file was sent, G3 the receiver cancelled, G4 the batch
	/// ended.
	/// </summary>
	internal class FileSendingEventArgs : FileTransferStepEventArgs
	{
		internal FileSendingEventArgs(CharsetSlot state, string fileName, long? length, DateTime? lastWriteTime, long fileBytes)
			: base(state, fileName, length, lastWriteTime, fileBytes)
		{
		}

		internal Stream Source { get; private set; }
		internal bool Finished { get; private set; }

		public void Next(Stream source, string fileName, long? length, DateTime? lastWriteTime)
		{
			Source = source;
			FileName = fileName;
			Length = length;
			LastWriteTime = lastWriteTime;
		}

		public void Finish()
		{
			Finished = true;
		}
	}

	/// <summary>
	/// Raised by the receiving protocol: G0 a file header came (Accept a target stream, or set
	/// WaitForExecution to hold it); G1 a block was received, G2 a file was received, G3 the
	/// sender cancelled, G4 the batch ended.
	/// </summary>
	internal class FileReceivingEventArgs : FileTransferStepEventArgs
	{
		internal FileReceivingEventArgs(CharsetSlot state, string fileName, long? length, DateTime? lastWriteTime, long fileBytes)
			: base(state, fileName, length, lastWriteTime, fileBytes)
		{
		}

		public bool WaitForExecution { get; set; }
		internal Stream Target { get; private set; }

		public void Accept(Stream target)
		{
			Target = target;
		}
	}
}
