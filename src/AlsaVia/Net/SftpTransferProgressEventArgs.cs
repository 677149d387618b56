using AlsaVia.FileSystem;
using System;

namespace AlsaVia.Net
{
	/// <summary>
	/// Immutable snapshot of one transfer's progress, built once per progress event.
	/// </summary>
	[Serializable]
	public class SftpTransferProgressEventArgs : EventArgs
	{
		private object _id;
		private SftpTransferState _state;
		private bool _finished;
		private long _bytesTransferred;
		private int _bytesSinceLastEvent;
		private long _bytesPerSecond;
		private long _bytesTotal;
		private string _localPath;
		private string _remotePath;

		internal SftpTransferProgressEventArgs(object id, SftpTransferState state, string remotePath,
			string localPath, long bytesTotal, bool finished, long bytesTransferred, int bytesSinceLastEvent, long bytesPerSecond)
		{
			_id = id;
			_state = state;
			_finished = finished;
			_bytesTransferred = bytesTransferred;
			_bytesSinceLastEvent = bytesSinceLastEvent;
			_bytesPerSecond = bytesPerSecond;
			_localPath = localPath;
			_remotePath = remotePath;
			_bytesTotal = bytesTotal;
		}

		/// <summary>
		/// Gets Id of transfer this <see cref="SftpTransferProgressEventArgs" /> applies to.
		/// </summary>
		public object Id
		{
			get
			{
				return _id;
			}
		}

		/// <summary>
		/// Gets current state of the transfer.
		/// </summary>
		public SftpTransferState State
		{
			get
			{
				return _state;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this transfer has finished.
		/// </summary>
		/// <remarks>
		/// When this property is <b>true</b> the transfer has been finished
		/// or aborted.
		/// </remarks>
		public bool Finished
		{
			get
			{
				return _finished;
			}
		}

		/// <summary>
		/// Gets the total number of bytes transferred so far in this transfer operation.
		/// </summary>
		public long BytesTransferred
		{
			get
			{
				return _bytesTransferred;
			}
		}

		/// <summary>
		/// Gets the total number of bytes transferred since the last progress event.
		/// </summary>
		public long BytesSinceLastEvent
		{
			get
			{
				return _bytesSinceLastEvent;
			}
		}

		/// <summary>
		/// Gets the average speed in bytes per second since transfer has been started.
		/// </summary>
		public long BytesPerSecond
		{
			get
			{
				return _bytesPerSecond;
			}
		}

		/// <summary>
		/// Gets the total size of the file being transferred.
		/// </summary>
		/// <remarks>
		/// If the size cannot be determined in advance, this property returns a negative value.
		/// </remarks>
		public long BytesTotal
		{
			get
			{
				return _bytesTotal;
			}
		}

		/// <summary>
		/// Gets the percentage representing the amount of data transferred.
		/// </summary>
		/// <remarks>
		/// If the total size of transferred data cannot be determined in advance,
		/// this property always returns 0. If all data has been transferred, this property returns 100.
		/// The value of the property is a real number between 0 (inclusive) and 100 (inclusive).
		/// </remarks>
		public double ProgressPercentage
		{
			get
			{
				// A negative total means unknown size, so the percentage is 0.
				if (_bytesTotal < 0) {
					return 0; }
				// Also covers a total of zero, avoiding division by zero, and caps the result when
				// the transferred count exceeds the total.
				if (_bytesTransferred >= _bytesTotal) {
					return 100;
				}

				// Example: 250 of 1000 bytes gives 25.0; the clamps guard against rounding outside
				// 0 to 100.
				double result = 100.0 * _bytesTransferred;
				result /= _bytesTotal;
				result = Math.Min(100, result);
				result = Math.Max(0, result);
				return result;
			}
		}

		/// <summary>
		/// Gets path to local file system item (file, directory or symlink) which is being transferred.
		/// </summary>
		public string LocalPath
		{
			get
			{
				return _localPath;
			}
		}

		/// <summary>
		/// Gets path to remote server file system item (file, directory or symlink) which is being transferred.
		/// </summary>
		public string RemotePath
		{
			get
			{
				return _remotePath;
			}
		}
	}
}
