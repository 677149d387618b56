using System;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	/// <summary>
	/// Adapter over FileProblemArgs that exposes its reactions as SftpBatchTransferAction
	/// values; the two enums are cast directly, so their numeric values must match.
	/// </summary>
	[Serializable]
	public class SftpMultiFileTransferProblemDetectedEventArgs : System.EventArgs
	{
		private AlsaVia.FileSystem.FileProblemArgs _args;

		/// <summary>
		/// Internal constructor.
		/// </summary>
		/// <param name="args">
		/// <see cref="AlsaVia.FileSystem.FileProblemArgs" /> this object will act as an adapter to.
		/// </param>
		internal SftpMultiFileTransferProblemDetectedEventArgs(AlsaVia.FileSystem.FileProblemArgs args)
		{
			_args = args;
		}

		/// <summary>
		/// Gets state of this transfer at the time problem has been detected.
		/// </summary>
		/// <value>
		/// <b>SftpTransferState.Uploading</b> if file was being uploaded to the server at the time
		/// the problem was detected, <b>SftpTransferState.Downloading</b> if it was being downloaded from the server,
		/// or <b>SftpTransferState.None</b> if direction of the transfer is not defined
		/// (e.g. the transfer as aborted before it could have been started).
		/// </value>
		/// <seealso cref="SftpBatchTransferProblemType" />
		public SftpTransferState State
		{
			get
			{
				switch (_args.Action)
				{
					case FileTransferType.Upload: {
							return SftpTransferState.Uploading;
						}
					case FileTransferType.Download: {
							return SftpTransferState.Downloading;
						}
					default: {
							return SftpTransferState.None;
						}
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="AlsaVia.Net.SftpMultiFileTransferException" /> that caused the problem.
		/// </summary>
		/// <value>
		/// Always returns valid <see cref="AlsaVia.Net.SftpMultiFileTransferException" />.
		/// </value>
		/// <seealso cref="SftpBatchTransferProblemType" />
		public SftpMultiFileTransferException Exception
		{
			get
			{
				// A new wrapper is built on each access; the cast throws InvalidCastException if
				// the underlying exception is not an SftpException.
				return new SftpMultiFileTransferException((SftpException)_args.Exception);
			}
		}

		/// <summary>
		/// Gets path to the remote file that the transfer affects.
		/// </summary>
		/// <value>
		/// Path to remote file on which the problematic transfer was operating. If the problem is related
		/// to upload transfer, this value contains the path to the remote file that cannot be written,
		/// and if the problem is related to download transfer, this value contains the path to the remote file that
		/// cannot be read.
		/// </value>
		public string RemotePath
		{
			get
			{
				return _args.RemotePath;
			}
		}

		/// <summary>
		/// Gets the length of the remote file that the transfer affects.
		/// </summary>
		/// <value>
		/// Length of the remote file which is the source or the destination of problematic transfer. If
		/// the remote file is not known, this value is -1.
		/// </value>
		public long RemoteFileLength
		{
			get
			{
				if (_args.RemoteItem != null)
				{
					return _args.RemoteItem.Length;
				}
				else
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// Gets the date and time of last modification of the remote file that the transfer affects.
		/// </summary>
		/// <value>
		/// Date and time of last modification of the remote file which is the source or the destination of
		/// problematic transfer. If the date and time cannot be determined, this value is
		/// <b>DateTime.MinValue</b>.
		/// </value>
		public DateTime RemoteFileModified
		{
			get
			{
				if (_args.RemoteItem != null)
				{
					if (_args.RemoteItem.LastWriteTime.HasValue)
					{
						return _args.RemoteItem.LastWriteTime.Value;
					}
				}
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Gets path to the local file that the transfer affects.
		/// </summary>
		/// <value>
		/// Path to local file on which the problematic transfer was operating. If the problem is related
		/// to upload transfer, this value contains the path to the local file that cannot be read,
		/// and if the problem is related to download transfer, this value contains the path to the local file that
		/// cannot be written.
		/// </value>
		public string LocalPath
		{
			get
			{
				return _args.LocalPath;
			}
		}

		/// <summary>
		/// Gets the length of the local file that the transfer affects.
		/// </summary>
		/// <value>
		/// Length of the local file which is the source or the destination of problematic transfer. If
		/// the local file is not known, this value is -1.
		/// </value>
		public long LocalFileLength
		{
			get
			{
				if (_args.LocalItem != null)
				{
					// LocalItem is cast to FileItem, so a local item of another type throws here.
					return ((FileItem)_args.LocalItem).Length;
				}
				else
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// Gets the date and time of last modification of the local file that the transfer affects.
		/// </summary>
		/// <value>
		/// Date and time of last modification of the local file which is the source or the destination of
		/// problematic transfer. If the date and time cannot be determined, this value is
		/// <b>DateTime.MinValue</b>.
		/// </value>
		public DateTime LocalFileModified
		{
			get
			{
				if (_args.LocalItem != null)
				{
					if (((FileItem)_args.LocalItem).LastWriteTime.HasValue)
					{
						return ((FileItem)_args.LocalItem).LastWriteTime.Value;
					}
				}
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Gets type of problem that occured.
		/// </summary>
		/// <value>
		/// One of the <see cref="AlsaVia.Net.SftpBatchTransferProblemType" /> values
		/// identifying the exact problem that occured. Note that this property simply returns
		/// value of <see cref="AlsaVia.Net.SftpMultiFileTransferException.ProblemType" />
		/// of <see cref="Exception" /> property.
		/// </value>
		/// <seealso cref="SftpBatchTransferProblemType" />
		public SftpBatchTransferProblemType ProblemType
		{
			get
			{
				// Builds a new exception wrapper on every call.
				return Exception.ProblemType;
			}
		}

		/// <summary>
		/// Gets a bitwise combination of possible action values for the problematic file transfer.
		/// </summary>
		/// <value>
		/// A bitwise combination of <see cref="AlsaVia.Net.SftpBatchTransferAction" /> values
		/// identifying possible actions that may be taken when the problem has been detected.
		/// </value>
		/// <seealso cref="SftpBatchTransferAction" />
		/// <seealso cref="IsActionPossible" />
		/// <seealso cref="Action" />
		public SftpBatchTransferAction PossibleActions
		{
			get
			{
				// Bit 0x100 is cleared from the reactions before they are exposed as actions.
				return (SftpBatchTransferAction)((int)_args.PossibleReactions & ~0x100);
			}
		}

		/// <summary>
		/// Gets or sets action to be taken when the problem has been detected.
		/// </summary>
		///
		/// <value>
		/// One of the <see cref="AlsaVia.Net.SftpBatchTransferAction" /> values identifying action
		/// that SFTP will take when the problem has been detected. Always make sure the action is possible in
		/// the particular case (you can check it e.g. by invoking <see cref="IsActionPossible" /> method or
		/// accessing <see cref="PossibleActions" /> property).
		/// </value>
		public SftpBatchTransferAction Action
		{
			get
			{
				return (SftpBatchTransferAction)_args.Reaction;
			}
			set
			{
				// The action is validated before it is stored, so an invalid action leaves the
				// previous reaction in place.
				_args.TestReactionSupported((BatchProblemReactions)value, value.ToString());
				_args.Reaction = (BatchProblemReactions)value;
			}
		}

		/// <summary>
		/// Gets or sets name for which the file with the problem will be saved in the case of using
		/// <see cref="SftpBatchTransferAction.Rename" /> <see cref="Action" />.
		/// </summary>
		/// <value>
		/// Name for which a file that caused the problem will be saved in the case of using
		/// <see cref="SftpBatchTransferAction.Rename" /> <see cref="Action" />. This value must not be
		/// <b>null</b> if <b>AlsaVia.Net.SftpBatchTransferAction.Rename</b> <see cref="Action" /> is chosen.
		/// </value>
		public string NewName
		{
			get
			{
				return _args.NewName;
			}
			set
			{
				// The name is validated before it is stored; a rejected name leaves the previous
				// value.
				_args.TestNewNameValid(value);
				_args.NewName = value;
			}
		}

		/// <summary>
		/// Determines whether the action specified is possible.
		/// </summary>
		///
		/// <param name="action">
		/// <see cref="AlsaVia.Net.SftpBatchTransferAction" /> action to test.
		/// </param>
		/// <returns>
		/// <b>true</b> if the specified action is possible; otherwise, <b>false</b>.
		/// </returns>
		///
		/// <seealso cref="Action" />
		/// <seealso cref="PossibleActions" />
		/// <seealso cref="AlsaVia.Net.SftpBatchTransferAction" />
		public bool IsActionPossible(SftpBatchTransferAction action)
		{
			return _args.IsReactionPossible((BatchProblemReactions)action);
		}
	}
}
