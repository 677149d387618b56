/*
 * Declares the Ftp client's state fields and all of its event plumbing. It has public events,
 * explicit IFileTransferClient events stored in separate delegate fields, and HasXxxHandlers
 * checks over both sets. Each Raise method first checks for handlers, so no event args are
 * allocated when nobody listens. It then routes through DispatchEvent or DispatchEventSync, which
 * call the handler directly when there is no dispatch context or the settings ask for events on
 * the current thread. The Invoke methods pass the same args to the public event and then to the
 * interface-backed delegate. OnTransferProgress throttles progress reports to 100 ms intervals and
 * keeps a smoothed speed in variables owned by the caller.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;
namespace AlsaVia.Net
{
	/// <summary>
	/// Provides an FTP client which allows to send and receive data, as well as to communicate with a server by sending
	/// commands.
	/// </summary>
	public partial class Ftp : ClientConnector, IFileTransferClient, IAsyncSslCertificateValidationClient
	{
		/// <summary>
		/// The default port for the FTP protocol.
		/// </summary>
		public const int DefaultPort = 21;

		/// <summary>
		/// The default port for the FTP protocol in the so-called implicit SSL mode.
		/// </summary>
		public const int DefaultImplicitSslPort = 990;

		/// <summary>
		/// A string which represents full class name of this type.
		/// </summary>
		internal const string ClassName = "Ftp";

		private const int SearchBufferSize = 65536;

		/// <summary>
		/// Read by both dispatch helpers, but only after _syncCtx has been found non-null, so it
		/// may be null while no dispatch context is set.
		/// </summary>
		private FtpSettings _settings;
		private ISocketFactory _socketFactory;

		private int _transferTimeout;
		private int _usePassiveMode;

		private FtpTransferType _transferType;
		private FtpTransferMode _transferMode;

		private FtpControlSocket _sock;
		private FtpDataSocket _slaveSockPrototype;
		private FtpSessionState _session;

		private FtpState _state;
		private FtpTransferState _transferState;

		/// <summary>
		/// When null, every dispatched event runs on the thread that raised it.
		/// </summary>
		private DispatchContext _syncCtx;
		private CommandLock _commandLock;

		private bool _manualModeListing;
		private bool _connectionSecuring;
		private bool _detachSessions;
		private int _sessionReuseLimit;
		private bool _sessionReuseEnabled;
		private bool _keepAliveEnabled;
		private string _keepAliveHttpHost;
		private bool _offerLessSecureModes;
		private string[] _unknownStatusReplies;
		private FtpExtensions _extensions;
		private int _autoDisposeSockets;
		private FtpTransferMode _forcedTransferMode;
		private FtpProxy _proxy;
		private bool _aggressiveListsRestoring;
		private string _listingCommand;
		private string _nameListingCommand;
		private int _searchBufferSize;
		private int _listingTimeout;
		private MultiTaskingEvent _multiTaskingEvent;
		private int _multitasking;
		private SearchProgressChangedEventHandler _searchProgressChangedEvent;
		private SearchProgressChangedEventHandler _searchProgressChangedEventRelay;
		private bool _useCurrentDirectoryOnly;
		private int? _uploadBufferSize;
		private int? _downloadBufferSize;
		private bool _mlsdSupported;
		private FtpTlsDebugEventHandler _tlsDebug;
		private FtpTlsLocalData _tlsLocal;
		private TlsParameters _tlsParams;
		private bool _oldXcrc;
		private TlsSession _tlsSession;
		private FtpSecurity _secMode;
		private ICryptoTransform _dataEncryptingCryptoTransform;
		private ICryptoTransform _dataDecryptingCryptoTransform;

		/// <summary>
		/// These delegates hold handlers subscribed through the explicit IFileTransferClient
		/// events, kept apart from the public events of the same name; the matching Invoke method
		/// calls both lists.
		/// </summary>
		private EventHandler<ListItemReceivedEventArgs> _listItemReceived2;
		private EventHandler<AlsaVia.IO.ActionRequiredEventArgs> _problemDetected2;
		private EventHandler<AlsaVia.IO.SearchingEventArgs> _searchProgressChangedEvent2;
		private EventHandler<AlsaVia.IO.TransferProgressChangedEventArgs> _transferProgressChangedEvent;
		private EventHandler<AlsaVia.IO.DeleteProgressChangedEventArgs> _deleteProgressChangedEvent;

		private long _transferredBytesSum;
		private static char[] _pathSeparators;

		#region Events

		/// <summary>
		/// Occurs when the client receives a raw FTP response.
		/// </summary>
		public event FtpResponseReadEventHandler ResponseRead;

		/// <summary>
		/// Occurs when the client is about to send a raw FTP command.
		/// </summary>
		public event FtpCommandSentEventHandler CommandSent;

		/// <summary>
		/// Occurs when the client has changed its state to another state.
		/// </summary>
		public event FtpStateChangedEventHandler StateChanged;

		/// <summary>
		/// Occurs during data transfer and each time a packet of data is sent or received.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public event FtpTransferProgressEventHandler TransferProgress;

		/// <summary>
		/// Occurs when processing a batch of multiple files/directories, or a single file/directory.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event FtpBatchTransferProgressEventHandler BatchTransferProgress;

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event FtpBatchTransferProblemDetectedEventHandler BatchTransferProblemDetected;

		// This event is raised whenever a new list item received by the client.
		public event FtpListItemReceivedEventHandler ListItemReceived;

		// This event is raised whenever a problem is detected that requires an action.
		public event EventHandler<FtpActionRequiredEventArgs> ProblemDetected;

		#endregion

		/// <summary>
		/// Subscribing through the interface adds the handler to _listItemReceived2, not to the
		/// public ListItemReceived event.
		/// </summary>
		event EventHandler<ListItemReceivedEventArgs> IFileTransferClient.ListItemReceived
		{
			add { _listItemReceived2 += value; }
			remove { _listItemReceived2 -= value; }
		}

		event EventHandler<AlsaVia.IO.ActionRequiredEventArgs> IFileTransferClient.ProblemDetected
		{
			add { _problemDetected2 += value; }
			remove { _problemDetected2 -= value; }
		}

		public event EventHandler<FtpSearchingEventArgs> Traversing;

		event EventHandler<AlsaVia.IO.SearchingEventArgs> IFileTransferClient.Traversing
		{
			add { _searchProgressChangedEvent2 += value; }
			remove { _searchProgressChangedEvent2 -= value; }
		}

		/// <summary>
		/// Occurs during data transfer and each time a packet of data is sent or received.
		/// </summary>
		public event EventHandler<FtpTransferProgressChangedEventArgs> TransferProgressChanged;

		event EventHandler<AlsaVia.IO.TransferProgressChangedEventArgs> IFileTransferClient.TransferProgressChanged
		{
			add { _transferProgressChangedEvent += value; }
			remove { _transferProgressChangedEvent -= value; }
		}

		/// <summary>
		/// Occurs when the progress of a delete operation changes.
		/// </summary>
		public event EventHandler<FtpDeleteProgressChangedEventArgs> DeleteProgressChanged;

		event EventHandler<AlsaVia.IO.DeleteProgressChangedEventArgs> IFileTransferClient.DeleteProgressChanged
		{
		add { _deleteProgressChangedEvent += value; }
			remove { _deleteProgressChangedEvent -= value; }
		}

		/// <summary>
		/// Occurs when an SSL certificate was received and it's about to be validated.
		/// </summary>
		public event EventHandler<SslCertificateValidationEventArgs> ValidatingCertificate;

		/// <summary>
		/// Internal alias for the base class InstanceId.
		/// </summary>
		internal int ClientInstanceId => InstanceId;

		bool IAsyncSslCertificateValidationClient.HasValidatingCertificateHandlers => ValidatingCertificate != null;

		internal bool HasListItemReceivedHandlers => ListItemReceived != null || _listItemReceived2 != null;

		internal bool HasBatchTransferProgressHandlers => BatchTransferProgress != null;

		/// <summary>
		/// Counts the batch problem event as well as both ProblemDetected lists.
		/// </summary>
		internal bool HasProblemDetectedHandlers =>
			BatchTransferProblemDetected != null || ProblemDetected != null || _problemDetected2 != null;

		internal bool HasTraversingHandlers => Traversing != null || _searchProgressChangedEvent2 != null;

		internal bool HasTransferProgressChangedHandlers =>
			TransferProgressChanged != null || _transferProgressChangedEvent != null;

		internal bool HasDeleteProgressChangedHandlers =>
			DeleteProgressChanged != null || _deleteProgressChangedEvent != null;

		/// <summary>
		/// While _connectionSecuring is true the legacy TransferProgress event counts as having no
		/// handlers, so no such events are raised in that period.
		/// </summary>
		private bool HasTransferProgressHandlers => TransferProgress != null && !_connectionSecuring;

		/// <summary>
		/// True when a legacy handler exists, or when a newer TransferProgressChanged handler
		/// exists and the operation is not DeleteFiles.
		/// </summary>
		private bool ShouldReportTransferProgress(DataTransferContext batchInfo)
		{
			return HasTransferProgressHandlers ||
				HasTransferProgressChangedHandlers && batchInfo.Operation != AlsaVia.IO.TransferAction.DeleteFiles;
		}

		/// <summary>
		/// With a dispatch context and RaiseEventsFromCurrentThread off, the context's
		/// DispatchEvent is used; otherwise the handler runs inline on the raising thread.
		/// </summary>
		private void DispatchEvent<T>(EventRaiser<T> raiser, T e) where T : EventArgs
		{
			if (_syncCtx == null || _settings.RaiseEventsFromCurrentThread)
			{
				raiser(e);
				return;
			}
			_syncCtx.DispatchEvent(raiser, e);
		}

		/// <summary>
		/// Same routing as DispatchEvent, but uses the context's DispatchEventSync. It serves list
		/// items, problem detection, batch problems and certificate validation.
		/// </summary>
		private void DispatchEventSync<T>(EventRaiser<T> raiser, T e) where T : EventArgs
		{
			if (_syncCtx == null || _settings.RaiseEventsFromCurrentThread)
			{
				raiser(e);
				return;
			}
			_syncCtx.DispatchEventSync(raiser, e);
		}

		/// <summary>
		/// Occurs each time the client receives a raw response.
		/// </summary>
		protected virtual void OnResponseRead(FtpResponseReadEventArgs e)
		{
			if (ResponseRead != null)
				ResponseRead(this, e);
		}

		/// <summary>
		/// Occurs each time the client sends a raw command to the server.
		/// </summary>
		protected virtual void OnCommandSent(FtpCommandSentEventArgs e)
		{
			if (CommandSent != null)
				CommandSent(this, e);
		}

		/// <summary>
		/// Occurs when state of the client is about to change.
		/// </summary>
		protected virtual void OnStateChanged(FtpStateChangedEventArgs e)
		{
			if (StateChanged != null)
				StateChanged(this, e);
		}

		/// <summary>
		/// Checks for subscribers before building the args, so state changes cost nothing when
		/// nobody listens.
		/// </summary>
		private void RaiseStateChanged(FtpState oldState, FtpState newState)
		{
			if (StateChanged != null)
				DispatchEvent(OnStateChanged, new FtpStateChangedEventArgs(oldState, newState));
		}

		/// <summary>
		/// Occurs each time a raw packet of transferred data is sent or received.
		/// </summary>
		protected virtual void OnTransferProgress(FtpTransferProgressEventArgs e)
		{
			if (HasTransferProgressHandlers)
				TransferProgress(this, e);
		}

		/// <summary>
		/// The argument order matches the FtpTransferProgressEventArgs constructor, so swapped
		/// arguments would compile unnoticed.
		/// </summary>
		private void RaiseTransferProgress(FtpTransferState state, bool finished, string fileName, string remotePath,
			long fileSize, long transferredBytes, int bytesTransferred, long bytesPerSecond)
		{
			if (HasTransferProgressHandlers)
				DispatchEvent(OnTransferProgress, new FtpTransferProgressEventArgs(state, finished, fileName, remotePath,
					fileSize, transferredBytes, bytesTransferred, bytesPerSecond));
		}

		private void RaiseBatchTransferProblemDetected(FtpBatchTransferProblemDetectedEventArgs e)
		{
			if (BatchTransferProblemDetected != null)
				BatchTransferProblemDetected(this, e);
		}

		internal void RaiseBatchTransferProblemDetected(BatchTransferProblem problem)
		{
			if (BatchTransferProblemDetected != null)
				DispatchEventSync(RaiseBatchTransferProblemDetected, new FtpBatchTransferProblemDetectedEventArgs(problem));
		}

		private void RaiseBatchTransferProgress(FtpBatchTransferProgressEventArgs e)
		{
			if (BatchTransferProgress != null)
				BatchTransferProgress(this, e);
		}

		/// <summary>
		/// Wraps the context in a TransferProgressChanged-style args object in Reading state, with
		/// position and byte count both 0.
		/// </summary>
		internal void RaiseBatchTransferProgress(FtpBatchTransferOperation transferOperation, DataTransferContext e)
		{
			if (BatchTransferProgress != null)
				DispatchEvent(RaiseBatchTransferProgress, new FtpBatchTransferProgressEventArgs(transferOperation,
					new FtpTransferProgressChangedEventArgs(AlsaVia.IO.ProgressState.Reading, e, 0, 0)));
		}

		private void InvokeValidatingCertificate(SslCertificateValidationEventArgs e)
		{
			if (((IAsyncSslCertificateValidationClient)this).HasValidatingCertificateHandlers)
				ValidatingCertificate(this, e);
		}

		/// <summary>
		/// Handlers run through DispatchEventSync, not DispatchEvent.
		/// </summary>
		void IAsyncSslCertificateValidationClient.RaiseValidatingCertificate(SslCertificateValidationEventArgs e)
		{
			if (((IAsyncSslCertificateValidationClient)this).HasValidatingCertificateHandlers)
				DispatchEventSync(InvokeValidatingCertificate, e);
		}

		private void InvokeListItemReceived(FtpListItemReceivedEventArgs e)
		{
			if (ListItemReceived != null)
				ListItemReceived(this, e);
			if (_listItemReceived2 != null) _listItemReceived2(this, e);
		}

		/// <summary>
		/// Dispatched synchronously, so both handler lists have run for this item before the call
		/// returns.
		/// </summary>
		internal void RaiseListItemReceived(FtpListItemReceivedEventArgs e)
		{
			if (HasListItemReceivedHandlers)
				DispatchEventSync(InvokeListItemReceived, e);
		}

		private void InvokeProblemDetected(FtpActionRequiredEventArgs e2)
		{
			if (ProblemDetected != null)
				ProblemDetected(this, e2);
			if (_problemDetected2 != null) _problemDetected2(this, e2);
		}

		internal void RaiseProblemDetected(FtpActionRequiredEventArgs e2)
		{
			if (HasProblemDetectedHandlers)
				DispatchEventSync(InvokeProblemDetected, e2);
		}

		private void InvokeSearchProgressChanged(FtpSearchingEventArgs e)
		{
			if (Traversing != null)
				Traversing(this, e);
			if (_searchProgressChangedEvent2 != null) _searchProgressChangedEvent2(this, e);
		}

		private void RaiseSearchProgressChanged(AlsaVia.IO.SearchingState state, DataTransferContext batchInfo)
		{
			RaiseSearchProgressChanged(new FtpSearchingEventArgs(state, batchInfo));
		}

		internal void RaiseSearchProgressChanged(FtpSearchingEventArgs e)
		{
			if (HasTraversingHandlers)
				DispatchEvent(InvokeSearchProgressChanged, e);
		}

		// Arguments must be filled with appropriate values:
		//   lastBytesTransferred = current value
		//   bytesPerSecond = current value
		//   eventTime = current value
		private void OnTransferProgress(bool finished, long bytesTransferred, DataTransferContext batchInfo, ref long lastBytesTransferred, ref long bytesPerSecond, ref int eventTime)
		{
			// Nothing below runs, not even the speed bookkeeping, when neither progress event
			// would be reported.
			if (!ShouldReportTransferProgress(batchInfo))
				return;

			// Delta since the last accepted report, not since the last call; calls inside the 100
			// ms window leave lastBytesTransferred unchanged, so their bytes add up into the next
			// delta.
			int fileBytesTransferred = (int)(bytesTransferred - lastBytesTransferred);
			// With no new bytes the timing and speed state stay as they were. The legacy event is
			// still raised with a zero count, but the newer event is skipped by the final check.
			if (fileBytesTransferred > 0)
			{
				int currentTime = Environment.TickCount;
				// unchecked subtraction gives the right elapsed time even when
				// Environment.TickCount wraps from int.MaxValue to negative values.
				int timeElapsed = unchecked(currentTime - eventTime);

				// Within 100 ms of the last accepted report, intermediate updates are dropped. A
				// finished update still goes out, but leaves eventTime, lastBytesTransferred and
				// the speed unchanged.
				if (timeElapsed < 100)
				{
					if (!finished)
						return;
				}
				else
				{
					// Moves the baseline forward, so the next delta and elapsed time are measured
					// from this report.
					eventTime = currentTime;
					lastBytesTransferred = bytesTransferred;

					// Computed in long to avoid overflow; for example 50,000 bytes over 200 ms
					// gives 50,000 * 1000 / 200 = 250,000 bytes per second.
					long speed = fileBytesTransferred;
					speed = speed * 1000 / timeElapsed;

					// Algorithm: (a1 + 7*a0)/8.
					if (bytesPerSecond <= 0)
					{
						// bytesPerSecond is a small state machine. 0 means no sample yet, and the
						// first sample is stored as -1 and discarded. A negative value means one
						// sample was skipped, so the next sample is stored as is. After that each
						// sample is blended at 1/8 weight: previous 800,000 and new 400,000 give
						// (800,000 * 7 + 400,000) / 8 = 750,000.
						if (bytesPerSecond == 0)
							speed = -1;
						
						bytesPerSecond = speed;
					}
					else
						bytesPerSecond = (bytesPerSecond * (8 - 1) + speed) / 8;
				}
			}

			// The legacy event gets 0 instead of the negative placeholder while no speed has been
			// measured.
			RaiseTransferProgress(_transferState, finished, batchInfo.Source, batchInfo.Destination,
				batchInfo.TotalSizeToTransfer, bytesTransferred, fileBytesTransferred,
				bytesPerSecond > 0 ? bytesPerSecond : 0);

			// Repeats the handler and DeleteFiles test from ShouldReportTransferProgress, because
			// this method can also be reached only for the legacy event.
			if (HasTransferProgressChangedHandlers && batchInfo.Operation != AlsaVia.IO.TransferAction.DeleteFiles && fileBytesTransferred > 0)
			{
				// The context keeps its previous speed until a positive estimate exists.
				if (bytesPerSecond > 0)
					batchInfo.BytesPerSecond = bytesPerSecond;

				// Holds the absolute position in the current file, not the bytes of this cycle.
				batchInfo.BytesTransferredLastCycle = bytesTransferred;

				// Accumulates deltas, so bytes dropped inside the 100 ms window are still counted
				// in the next accepted report.
				batchInfo.BytesTransferredSum += fileBytesTransferred;
				
				long transferredBytesSum = bytesTransferred;
				// Caps the reported position at the expected total; a position of 1,050 against a
				// total of 1,000 is reported as 1,000.
				if (batchInfo.BytesTransferredLastCycle > batchInfo.TotalSizeToTransfer)
					transferredBytesSum = batchInfo.TotalSizeToTransfer;
				
				RaiseTransferProgressChanged(AlsaVia.IO.ProgressState.Progress, batchInfo, transferredBytesSum, fileBytesTransferred);
			}
		}

		private void InvokeTransferProgressChanged(FtpTransferProgressChangedEventArgs e)
		{
			if (TransferProgressChanged != null)
				TransferProgressChanged(this, e);
			if (_transferProgressChangedEvent != null) _transferProgressChangedEvent(this, e);
		}

		internal void RaiseTransferProgressChanged(FtpTransferProgressChangedEventArgs e)
		{
			if (HasTransferProgressChangedHandlers)
				DispatchEvent(InvokeTransferProgressChanged, e);
		}

		/// <summary>
		/// Shorthand for state-only reports with position and byte count both 0.
		/// </summary>
		private void RaiseTransferProgressChanged(AlsaVia.IO.ProgressState state, DataTransferContext batchInfo)
		{
			RaiseTransferProgressChanged(state, batchInfo, 0, 0);
		}

		private void RaiseTransferProgressChanged(AlsaVia.IO.ProgressState state, DataTransferContext batchInfo,
			long position, int numberOfBytes)
		{
			RaiseTransferProgressChanged(new FtpTransferProgressChangedEventArgs(state, batchInfo, position,
				numberOfBytes));
		}

		private void InvokeDeleteProgressChanged(FtpDeleteProgressChangedEventArgs e2)
		{
			if (DeleteProgressChanged != null)
				DeleteProgressChanged(this, e2);
			if (_deleteProgressChangedEvent != null) _deleteProgressChangedEvent(this, e2);
		}

		/// <summary>
		/// Wraps the state and context in args; the handler check happens in the overload it calls.
		/// </summary>
		private void RaiseDeleteProgressChanged(AlsaVia.IO.DeleteProgressState state, DataTransferContext batchtInfo)
		{
			RaiseDeleteProgressChanged(new FtpDeleteProgressChangedEventArgs(state, batchtInfo));
		}

		internal void RaiseDeleteProgressChanged(FtpDeleteProgressChangedEventArgs e2)
		{
			if (HasDeleteProgressChangedHandlers)
				DispatchEvent(InvokeDeleteProgressChanged, e2);
		}

		/// <summary>
		/// The command is logged before handlers see it, so the log entry exists even if a handler
		/// throws.
		/// </summary>
		private void RaiseCommandSent(string command)
		{
			if (Logger != null)
				Log(LogLevel.Info, "Command", command);

			if (CommandSent != null)
				DispatchEvent(OnCommandSent, new FtpCommandSentEventArgs(command));
		}

		/// <summary>
		/// Same order as for commands: log first, then dispatch to ResponseRead handlers.
		/// </summary>
		internal void RaiseResponseRead(string response)
		{
			if (Logger != null)
				Log(LogLevel.Info, "Response", response);

			if (ResponseRead != null)
				DispatchEvent(OnResponseRead, new FtpResponseReadEventArgs(response));
		}

		/// <summary>
		/// Writes only when a logger exists and its Level is at or below the requested level. The
		/// client's type and instance id go with each entry, and buf, offset and count are passed
		/// on unchanged.
		/// </summary>
		internal void Log(LogLevel debug, string str, string log, byte[] buf, int offset, int count)
		{
			if (Logger != null && Logger.Level <= debug)
				Logger.Write(debug, GetType(), InstanceId, str, log, buf,
					offset, count);
		}
	}
}
