using System;
using AlsaVia.FileSystem;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using AlsaVia;

namespace AlsaVia.Net
{
    /// <summary>
    /// Provides data for the FtpLib.ResponseRead event.
    /// </summary>
    [Serializable ()]
    public class FtpResponseReadEventArgs : EventArgs
    {
        private string _response;

        /// <summary>
        /// Initializes a new instance of the FtpResponseReadEventArgs class.
        /// </summary>
        /// <param name="response">The response that was read.</param>
        public FtpResponseReadEventArgs (string response)
        {
            _response = response;
        }

        /// <summary>
        /// Gets the response that was read.
        /// </summary>
        public string Response
        {
            get { return _response; }
        }
    }

    /// <summary>
    /// Provides data for the FtpLib.CommandSent event.
    /// </summary>
    [Serializable ()]
    public class FtpCommandSentEventArgs : EventArgs
    {
        private string _command;

        /// <summary>
        /// Initializes a new instance of the FtpCommandSentEventArgs class.
        /// </summary>
        /// <param name="command">The command that was sent.</param>
        public FtpCommandSentEventArgs (string command)
        {
            _command = command;
        }

        /// <summary>
        /// Gets the command that was sent.
        /// </summary>
        public string Command
        {
            get { return _command; }
        }
    }

    /// <summary>
    /// Provides data for the FtpLib.StateChanged event.
    /// </summary>
    [Serializable ()]
    public class FtpStateChangedEventArgs : EventArgs
    {
        private FtpState _oldState;
        private FtpState _newState;

        /// <summary>
        /// Initializes a new instance of the FtpStateChangedEventArgs class.
        /// </summary>
        /// <param name="oldState">The old state.</param>
        /// <param name="newState">The new state.</param>
        public FtpStateChangedEventArgs (FtpState oldState, FtpState newState)
        {
            _oldState = oldState;
            _newState = newState;
        }

        /// <summary>
        /// Gets the old state.
        /// </summary>
        public FtpState OldState
        {
            get { return _oldState; }
        }


        /// <summary>
        /// Gets the new state.
        /// </summary>
        public FtpState NewState
        {
            get { return _newState; }
        }
    }

    /// <summary>
    /// Provides data for the FtpLib.TransferProgress event.
    /// </summary>
    [Serializable ()]
    public class FtpTransferProgressEventArgs : EventArgs
    {
        // Methods

        /// <summary>
        /// Initializes a new instance of the FtpTransferProgressEventArgs class for progress events.
        /// </summary>
        /// <param name="state">The transfer state.</param>
        /// <param name="bytesTransferred">The number of bytes transferred.</param>
        public FtpTransferProgressEventArgs (FtpTransferState state, long bytesTransferred)
            : this(state, false, null, null, -1, bytesTransferred, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the FtpTransferProgressEventArgs class for progress events.
        /// </summary>
        /// <param name="state">The transfer state.</param>
        /// <param name="bytesTransferred">The number of bytes transferred.</param>
        /// <param name="bytesSinceLastEvent">The number of bytes transferred since the last progress event.</param>
        public FtpTransferProgressEventArgs (FtpTransferState state, long bytesTransferred, int bytesSinceLastEvent)
            : this(state, false, null, null, -1, bytesTransferred, bytesSinceLastEvent, 0)
        {
        }

        /// <summary>
        /// A Waiting state always reports zero bytes, and then the bytes-per-second value is left
        /// at zero too. The total is stored as given, where -1 means the total is unknown.
        /// </summary>
        internal FtpTransferProgressEventArgs (FtpTransferState state, bool finished, string remotePath, string localPath, long bytesTotal, long bytesTransferred, int bytesSinceLastEvent, long bytesPerSecond)
        {
            _state = state;
            _finished = finished;
            if (state == FtpTransferState.None)
            {
                _bytesTransferred = 0;
                _bytesSinceLastEvent = 0;
            }
            else
            {
                _bytesTransferred = bytesTransferred;
                _bytesSinceLastEvent = bytesSinceLastEvent;
                _bytesPerSecond = bytesPerSecond;
            }
            _remotePath = remotePath;
            _localPath = localPath;
            _bytesTotal = bytesTotal;
        }

        // Properties

        /// <summary>
        /// Gets the state being described.
        /// </summary>
        public FtpTransferState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Gets a value indicating if the state has finished.
        /// </summary>
        public bool Finished
        {
            get { return _finished; }
        }

        /// <summary>
        /// Gets how many bytes were transferred (including bytes skipped when resuming).
        /// </summary>
        [Obsolete ("The BytesTransfered property is obsolete. Please use the BytesTransferred property instead.", true)]
        public long BytesTransfered
        {
            get { return _bytesTransferred; }
        }

        /// <summary>
        /// Gets how many bytes were transferred (including bytes skipped when resuming).
        /// </summary>
        public long BytesTransferred
        {
            get { return _bytesTransferred; }
        }

        /// <summary>
        /// Gets how many bytes were transferred since the last progress event.
        /// </summary>
        public long BytesSinceLastEvent
        {
            get { return _bytesSinceLastEvent; }
        }

        public long BytesPerSecond
        {
            get { return _bytesPerSecond; }
        }

        /// <summary>
        /// Gets the total number of bytes to transfer.
        /// </summary>
        public long BytesTotal
        {
            get { return _bytesTotal; }
        }

        /// <summary>
        /// Gets the current progress percentage.
        /// </summary>
        public double ProgressPercentage
        {
            // The percentage is clamped to the range 0 to 100. For example, 250 of 1000 bytes
            // gives 25, a negative (unknown) total gives 0, and an amount at or over the total
            // gives 100. Because of that check, a total of zero never reaches the division.
            get 
            {
                if (_bytesTotal < 0)
                {
                    return 0;
                }
                if (_bytesTransferred >= _bytesTotal)
                {
                    return 100;
                }
                double temp = 100d * _bytesTransferred;
                temp /= _bytesTotal;
                temp = Math.Min(100, temp);
                temp = Math.Max(0, temp);
                return temp;
            }
        }

        /// <summary>
        /// Gets the current local path.
        /// </summary>
        public string LocalPath
        {
            get 
            {
                return _localPath;
            }
        }

        /// <summary>
        /// Gets the current remote path.
        /// </summary>
        public string RemotePath
        {
            get 
            {
                return _remotePath;
            }
        }

        // Fields

        private FtpTransferState _state;
        private bool _finished;
        private long _bytesTransferred;
        private int _bytesSinceLastEvent;
        private long _bytesPerSecond;
        private long _bytesTotal;
        private string _localPath;
        private string _remotePath;
    }

    /// <summary>
    /// Provides data for the FtpLib.ItemParse event.
    /// </summary>
    [Serializable ()]
    public class FtpItemParseEventArgs : EventArgs
    {
        private string _rawLine;
        private FtpItem _item;

        /// <summary>
        /// Initializes a new instance of the FtpItemParseEventArgs class.
        /// </summary>
        /// <param name="rawLine">The raw line.</param>
        /// <param name="item">The parsed item.</param>
        public FtpItemParseEventArgs (string rawLine, FtpItem item)
        {
            _rawLine = rawLine;
            _item    = item;
        }

        /// <summary>
        /// Gets the raw line as it was received in the list.
        /// </summary>
        public string RawLine
        {
            get { return _rawLine; }
        }

        /// <summary>
        /// Gets or sets the item to use.
        /// </summary>
        public FtpItem Item
        {
            get { return _item; }
            set { _item = value; }
        }
    }

    /// <summary>
    /// Provides data for the FtpLib.ItemReceived event.
    /// </summary>
	[Serializable()]
	public class FtpListItemReceivedEventArgs : ListRemoteItemEventArgs
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the FtpItemReceivedEventArgs class.
		/// </summary>
		/// <param name="listingType">The type of listing being sent.</param>
		/// <param name="rawLine">The raw line being received in the list.</param>
		/// <param name="item">A parsed representation of the line.</param>
		public FtpListItemReceivedEventArgs(FtpListingType listingType, string rawLine, FtpItem item) : base(rawLine, item)
		{
			_listingType = listingType;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets listing type for the item.
		/// </summary>
		public FtpListingType ListingType
		{
			get
			{
				return _listingType;
			}
		}

		/// <summary>
		/// Gets the file system item that has been parsed from <see cref="AlsaVia.FileSystem.ListRemoteItemEventArgs.RawLine"/>.
		/// </summary>
		public new FtpItem Item
		{
			get
			{
				// The base item is cast to FtpItem, so it must have been stored as an FtpItem.
				return (FtpItem) base.Item;
			}
		}

		/// <summary>
		/// These hide the public base members as internal ones, so that outside callers see neither
		/// flag through this type.
		/// </summary>
		internal new bool Ignored
		{
			get
			{
				return base.Ignored;
			}
		}

		internal new bool Aborted
		{
			get
			{
				return base.Aborted;
			}
		}
		#endregion

		#region Fields
		private readonly FtpListingType _listingType;
		#endregion
	}

    /// <summary>
    /// Provides data to the DeleteProblemDetected, MultiFileUploadProblemDetected, MultiFileDownloadProblemDetected and MultiFileMirrorProblemDetected events.
    /// </summary>
    [Serializable()]
    public class FtpMultiFileTransferProblemDetectedEventArgs : EventArgs
    {
        #region Constructors
        internal FtpMultiFileTransferProblemDetectedEventArgs(FileProblemArgs args)
        {
            _args = args;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the state of the transfer.
        /// </summary>
        public FtpTransferState State
        {
            get
            {
                // Every action other than Download or Upload is reported as None.
                switch (_args.Action)
                {
                    case FileSystem.FileTransferType.Download:
                        return FtpTransferState.Downloading;
                    case FileSystem.FileTransferType.Upload:
                        return FtpTransferState.Uploading;
                }
                return FtpTransferState.None;
            }
        }

        /// <summary>
        /// Gets the exception that occurred.
        /// </summary>
        public FtpMultiFileTransferException Exception
        {
            get
            {
				// A new exception wrapper is built on each call, and the cast assumes the stored
				// exception is an FtpException.
				return new FtpMultiFileTransferException((FtpException) _args.Exception);
            }
        }

        /// <summary>
        /// Gets the remote (source) path of the file.
        /// </summary>
        public string RemotePath
        {
            get
            {
                return _args.RemotePath;
            }
        }

        /// <summary>
		/// Determines the file length of the remote (source) file (zero if folder or any other type of file system item).
        /// </summary>
        public long RemoteFileLength
        {
            // Returns -1 when there is no remote item, which is not the zero the summary above
            // describes.
            get
            {
                if (_args.RemoteItem != null)
                {
                    return ((FtpItem)_args.RemoteItem).Length;
                }
                return -1;
            }
        }

        /// <summary>
		/// Determines when the remote (source) file has been last modified (<see cref="DateTime.MinValue"/> if folder or any other type of file system item).
        /// </summary>
        public DateTime RemoteFileModified
        {
            get
            {
                if (_args.RemoteItem != null)
                {
					FtpItem item = (FtpItem) _args.RemoteItem;
                    if (item.LastWriteTime != null)
                    {
                        return item.LastWriteTime.Value;
                    }
                }
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets the local (target) path of the file.
        /// </summary>
        public string LocalPath
        {
            get
            {
                return _args.LocalPath;
            }
        }

        /// <summary>
		/// Determines the file length of the local (target) file (zero if folder or any other type of file system item).
        /// </summary>
        public long LocalFileLength
        {
            // Returns -1 when there is no local item, which is not the zero the summary above
            // describes.
            get
            {
                if (_args.LocalItem != null)
                {
                    return ((FileSystem.FileItem)_args.LocalItem).Length;
                }
                return -1;
            }
        }

        /// <summary>
		/// Determines when the local (target) file has been last modified (<see cref="DateTime.MinValue"/> if folder or any other type of file system item).
        /// </summary>
        public DateTime LocalFileModified
        {
            get
            {
                if (_args.LocalItem != null)
                {
					FileSystem.FileItem item = (FileSystem.FileItem) _args.LocalItem;
                    if (item.LastWriteTime != null)
                    {
                        return item.LastWriteTime.Value;
                    }
                }
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets the type of the problem causing the exception.
        /// </summary>
		public FtpMultiFileTransferProblemType ProblemType
		{
			get
			{
				return this.Exception.ProblemType;
			}
		}

        /// <summary>
        /// Determines the supported actions.
        /// </summary>
		public FtpMultiFileTransferAction PossibleActions
		{
			get
			{
				// Bit 0x100 is cleared from the possible reactions so that the reported actions
				// never include it.
				return (FtpMultiFileTransferAction) ((int) _args.PossibleReactions & ~0x100);
			}
		}

        /// <summary>
        /// Gets or sets your decision regarding the actions to execute (the default settings are used when this kind of problem occurs for the first time).
        /// </summary>
		/// <remarks>
		/// <para>Use the <see cref="IsActionPossible(FtpMultiFileTransferAction)"/> method to determine whether your decision is supported by the current problem (in case the supported actions are not hardcoded in your call to AlsaVia).</para>
		/// </remarks>
        public FtpMultiFileTransferAction Action
        {
            get
            {
                return (FtpMultiFileTransferAction) _args.Reaction;
            }
            set
            {
				// The value is checked against the supported reactions before it is stored, so an
				// unsupported choice leaves the current reaction unchanged.
				_args.TestReactionSupported((BatchProblemReactions) value, value.ToString());
                _args.Reaction = (BatchProblemReactions) value;
			}
        }

        /// <summary>
        /// Gets or sets the new target name when AlsaVia.FileSystem.BatchProblemReactions.Rename is chosen.
        /// </summary>
		/// <remarks>
		/// <para>Note that you have to specify a new target name for folders as well even though you're not allowed to specify any particular extension.</para>
		/// </remarks>
        public string NewName
        {
            get
            {
                return _args.NewName;
            }
            set
            {
				// The name is checked before it is stored, so an invalid name leaves the previous
				// one unchanged.
				_args.TestNewNameValid(value);
                _args.NewName = value;
            }
        }
        #endregion

		#region Methods
		/// <summary>
		/// Determines whether a specified action is supported by the current problem.
		/// </summary>
		/// <param name="action">The action to test.</param>
		/// <returns><p>Whether the action is supported.</p></returns>
		public bool IsActionPossible(FtpMultiFileTransferAction action)
		{
			return _args.IsReactionPossible((BatchProblemReactions) action);
		}
		#endregion

        #region Fields
		private readonly FileProblemArgs _args;
        #endregion
    }

    /// <summary>
    /// Provides data for the <see cref="Ftp.MultiFileUploadProgressChanged"/>, <see cref="Ftp.MultiFileDownloadProgressChanged"/> and <see cref="Ftp.MultiFileMirrorProgressChanged"/> events.
    /// </summary>
    [Serializable()]
    public class FtpMultiFileTransferProgressEventArgs : EventArgs
    {
		private readonly FileSystem.FileTransferProgressEventArgs _args;
        private readonly FtpMultiFileTransferOperation _step;

        #region Constructors
        /// <summary>
        /// Instantiates a new class instance.
        /// </summary>
        /// <param name="operation">The current operation.</param>
        /// <param name="args">The underlying progress data.</param>
        internal FtpMultiFileTransferProgressEventArgs(FtpMultiFileTransferOperation operation, FileSystem.FileTransferProgressEventArgs args)
        {
            _args = args;
            _step = operation;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Indicates the type of the progress (upload or download).
        /// </summary>
        public FtpTransferState State
        {
            get
            {
                switch (_args.Action)
                {
                    case FileSystem.FileTransferType.Download:
                        return FtpTransferState.Downloading;
                    case FileSystem.FileTransferType.Upload:
                        return FtpTransferState.Uploading;
                }
                return FtpTransferState.None;
            }
        }

        /// <summary>
        /// Indicates the current operation/step.
        /// </summary>
        public FtpMultiFileTransferOperation Operation
        {
            get
            {
                return _step;
            }
        }

        /// <summary>
        /// Determines the remote path (source or target, depending on whether uploading or downloading).
        /// </summary>
        public string RemotePath
        {
            // The remote path is the target for an upload and the source item's path in every
            // other case.
            get
            {
                if (_args.Action == FileSystem.FileTransferType.Upload)
                {
                    return _args.Get<string>(FileSystem.ProgressKey.FileName);
                }
                else
                {
                    return _args.Item.Path;
                }
            }
        }

        /// <summary>
        /// Determines the local path (target or source, depending on whether uploading or downloading).
        /// </summary>
        public string LocalPath
        {
            // The local path is the source item's path for an upload and the target in every other
            // case.
            get
            {
                if (_args.Action == FileSystem.FileTransferType.Upload)
                {
                    return _args.Item.Path;
                }
                else
                {
                    return _args.Get<string>(FileSystem.ProgressKey.FileName);
                }
            }
        }

        /// <summary>
        /// Determines the file length of the current (source) file (-1 if folder or any other type of file system item).
        /// </summary>
        public long CurrentFileLength
        {
            get
            {
                // Anything that is not a file reports -1 rather than its length.
                if (!_args.Item.IsFile)
                {
                    return -1;
                }
                return _args.Item.Length;
            }
        }

        /// <summary>
        /// Determines when the current file has been last modified (<see cref="DateTime.MinValue"/> if unknown).
        /// </summary>
        public DateTime CurrentFileModified
        {
            get
            {
                if (_args.Item.LastWriteTime == null)
                {
                    return DateTime.MinValue;
                }
                return _args.Item.LastWriteTime.Value;
            }
        }

		/// <summary>
		/// Gets the number of files to transfer.
		/// </summary>
		public int FilesTotal
		{
			get
			{
				return _args.FilesTotal;
			}
		}

		/// <summary>
		/// Gets the number of files processed.
		/// </summary>
		public int FilesProcessed
		{
			get
			{
				return _args.FilesProcessed;
			}
		}

		/// <summary>
		/// Gets the number of files transferred.
		/// </summary>
		public int FilesTransferred
		{
			get
			{
				return _args.FilesTransferred;
			}
		}

		/// <summary>
		/// Gets the total number of bytes to transfer.
		/// </summary>
		public long BytesTotal
		{
			get
			{
				return _args.BytesTotal;
			}
		}

		/// <summary>
        /// Gets the processed percentage (regarding the current step).
        /// </summary>
        public int ProcessedPercentage
        {
            get
            {
				// The current step is cast to ReplyCode so the mapper can scale the raw percentage
				// to that step.
				return EventArgsMapper.GetProgressPercent(_args.Action, (ReplyCode) this._step, _args.Get<int>(FileSystem.ProgressKey.ItemPercent));
            }
        }
        #endregion
    }

    /// <summary>
    /// Provides data to the AlsaVia.Ftp.TlsDebug event.
    /// </summary>
    [Serializable()]
    public class FtpTlsDebugEventArgs : TlsDebugEventArgs
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the AlsaVia.Ftp.FtpTlsDebugEventArgs class.
        /// </summary>
        /// <param name="connection">The type of connection sending the notification.</param>
        /// <param name="debugEvent">The original notification sent by AlsaVia.</param>
        public FtpTlsDebugEventArgs(FtpConnection connection, TlsDebugEventArgs debugEvent) : base(debugEvent.Group, debugEvent.Source, debugEvent.Message, null)
        {
            _connection = connection;
        }

        /// <summary>
        /// Used when the TLS event carries raw bytes; the whole array is passed on, so rawData must
        /// not be null.
        /// </summary>
        internal FtpTlsDebugEventArgs(FtpConnection connection, TlsDebugEventArgs debugEvent, byte[] rawData) : base(debugEvent.Group, debugEvent.Source, debugEvent.Message, rawData)
        {
            _connection = connection;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the type of connection sending the notification.
        /// </summary>
        public FtpConnection Connection
        {
            get
            {
                return _connection;
            }
        }
        #endregion

        private readonly FtpConnection _connection;
    }

    /// <summary>
    /// Provides data for the FtpLib.ProblemDetected event.
    /// </summary>
	[Serializable()]
	public class FtpProblemDetectedEventArgs : FileSystem.FileTransferIssueEventArgs
	{
		internal FtpProblemDetectedEventArgs(object innerArgs) : base(innerArgs)
		{

		}
	}

    /// <summary>
    /// Provides data for the Ftp.Traversing event.
    /// </summary>
	[Serializable()]
	public class FtpTraversingEventArgs : FileSystem.DirectoryTraversingEventArgs
	{
		internal FtpTraversingEventArgs(object innerArgs) : base(innerArgs)
		{

		}
#pragma warning disable
		internal FtpTraversingEventArgs(FileSystem.DirectoryScanningState state, CommandCompletion completion) : base(EventArgsMapper.BuildScanArgs(state, completion))
		{

		}
#pragma warning restore
	}

    /// <summary>
    /// Provides data for the Ftp.FileTransferProgress events.
    /// </summary>
    [Serializable()]
    public class FtpTransferProgressChangedEventArgs : FileSystem.FileTransferProgressEventArgs
    {
        #region Constructors
        internal FtpTransferProgressChangedEventArgs(object innerArgs) : base(innerArgs)
        {

        }
	#pragma warning disable
        internal FtpTransferProgressChangedEventArgs(FileSystem.FileTransferProgressState state, CommandCompletion completion, long bytesTransferred, int bytesSinceLastEvent) : base(EventArgsMapper.BuildProgressArgs(state, completion, bytesTransferred, bytesSinceLastEvent))
        {

        }
	#pragma warning restore
        #endregion
    }

    /// <summary>
    /// Provides data for the DeleteDataProgress event.
    /// </summary>
    [Serializable()]
    public class FtpDeleteProgressChangedEventArgs : FileSystem.DeleteProgressChangedEventArgs
    {
        #region Constructors
        internal FtpDeleteProgressChangedEventArgs(object innerArgs) : base(innerArgs)
        {

        }
	#pragma warning disable
        internal FtpDeleteProgressChangedEventArgs(FileSystem.DeleteProgressState state, CommandCompletion completion) : base(EventArgsMapper.BuildDeleteArgs(state, completion))
        {

        }
	#pragma warning restore
    #endregion
    }
}
