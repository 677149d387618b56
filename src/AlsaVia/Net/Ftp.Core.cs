using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	/// <summary>
	/// The state of an Ftp session and the small members the other parts of the class call:
	/// construction, the operation lock, the control-connection command and reply helpers, logging
	/// and the events.
	/// </summary>
	public partial class Ftp
	{
		internal const string ProtocolName = "FTP";
		public const int DefaultPort = 21;
		public const int DefaultImplicitSslPort = 990;
		private const int MaxBufferSize = 49152;

		internal static readonly char[] InvalidPathChars = new char[] { '\0', '\r', '\n' };
		private static char[] invalidPathChars;

		private readonly object syncLock = new object();
		private Thread operationOwner;
		private int operationDepth;
		private bool isBusy;

		private FtpSettings activeSettings;
		private FtpProxy configuredProxy;
		private FtpProxy activeProxy;
		private ISocketFactory socketFactory;
		private FtpControlConnection controlChannel;
		private FtpState state;
		private bool isConnected;
		private bool isSecured;
		private bool isImplicitTls;
		private bool dataChannelSecured;
		private bool clientAuthenticated;
		private bool abortRequested;
		private bool useUtf8;
		private bool secureServerToServer;
		private bool isBatchListing;
		private bool passive = true;
		private SslMode sslMode;
		private TlsParameters activeTlsParameters;
		private TlsSession reusedTlsSession;
		private TlsDebugLevel tlsDebugLevel = TlsDebugLevel.Important;
		private FtpTlsDebugEventHandler tlsDebugHandler;
		private ICryptoTransform tunnelReadCipher;
		private ICryptoTransform tunnelWriteCipher;
		private ConnectionMode dataConnectionMode;
		private FtpNamingFormat namingFormat;
		private int queueLength;
		private SupportLevel sizeSupport = SupportLevel.Unknown;
		private SupportLevel mdtmSupport = SupportLevel.Unknown;
		private FtpExtensions supportedExtensions;
		private FtpExtensions enabledExtensions = (FtpExtensions)(-1L);
		private string featureList;
		private string accountName = "";
		private string passwordSuffix = "";
		private Encoding encoding = Encoding.Default;
		private FtpTransferType transferType = FtpTransferType.Binary;
		private int currentTransferType = -1;
		private FtpTransferMode transferMode = FtpTransferMode.Stream;
		private FtpTransferMode activeTransferMode = FtpTransferMode.Stream;
		private FtpTransferState transferState;
		private int timeout = 60000;
		private int abortTimeout = 5000;
		private int uploadSpeedLimit;
		private int downloadSpeedLimit;
		private int sendBufferLength = 4 * 1024;
		private byte[] transferBuffer = new byte[MaxBufferSize];
		private NetPortRange dataPortRange = NetPortRange.Any;
		private IPAddress dataAddress;
		private int? lastSendTick;
		private int? idleSinceTick;
		private MethodAsyncResult asyncOperation;
		private FtpDataConnection dataConnection;
		private ThrottledStream bufferedStream;

		private AsyncOperationDelegate<long, TransferResult> putStreamSelector;
		private AsyncOperationDelegate<long, TransferResult> putFileSelector;
		private AsyncOperationDelegate<long, TransferResult> putStreamOffsetSelector;
		private AsyncOperationDelegate<long, TransferResult> putFileOffsetSelector;
		private AsyncOperationDelegate<long, TransferResult> appendStreamSelector;
		private AsyncOperationDelegate<long, TransferResult> appendFileSelector;

		/// <summary>Raised for each line of a reply read from the control connection.</summary>
		public event FtpResponseReadEventHandler ResponseRead;

		/// <summary>Raised for each command sent over the control connection.</summary>
		public event FtpCommandSentEventHandler CommandSent;

		public event FtpStateChangedEventHandler StateChanged;

		/// <summary>The detail of the TLS debug messages (TlsDebug).</summary>
		public TlsDebugLevel TlsDebugLevel
		{
			get { return tlsDebugLevel; }
			set { tlsDebugLevel = value; }
		}

		public event FtpTransferProgressEventHandler TransferProgress;

		public event FtpListItemReceivedEventHandler ListItemReceived;

		public event EventHandler<FtpProblemDetectedEventArgs> ProblemDetected;

		public event EventHandler<FtpTraversingEventArgs> Traversing;

		public event EventHandler<FtpTransferProgressChangedEventArgs> TransferProgressChanged;

		public event EventHandler<FtpDeleteProgressChangedEventArgs> DeleteProgressChanged;

		public event FtpMultiFileTransferProgressEventHandler BatchTransferProgress;

		public event FtpMultiFileTransferProblemDetectedEventHandler BatchTransferProblemDetected;

		/// <summary>The TLS debug messages of the control and data connections.</summary>
		public event FtpTlsDebugEventHandler TlsDebug
		{
			add { lock (syncLock) { tlsDebugHandler += value; } }
			remove { lock (syncLock) { tlsDebugHandler -= value; } }
		}

		public Ftp()
		{
			activeSettings = new FtpSettings();
			activeSettings.usage++;
			configuredProxy = new FtpProxy();
			activeProxy = configuredProxy;
		}

		public void Dispose()
		{
			lock (syncLock)
			{
				if (state == FtpState.Disposed)
					return;
				CloseConnection(CloseReason.ByDispose);
				SetState(FtpState.Disposed);
			}
		}

		#region Connect (synchronous)

		public string Connect(string serverName)
		{
			return Connect(serverName, DefaultPort, null, SslMode.None);
		}

		/// <summary>Connects to the default port of the security mode (990 implicit, 21 otherwise).</summary>
		public string Connect(string serverName, SslMode security)
		{
			return Connect(serverName, 0, null, security);
		}

		public string Connect(string serverName, int serverPort)
		{
			return Connect(serverName, serverPort, null, SslMode.None);
		}

		public string Connect(string serverName, int serverPort, SslMode security)
		{
			return Connect(serverName, serverPort, null, security);
		}

		/// <summary>
		/// Connects by way of the asynchronous connect, whose licence check runs first; port 0
		/// means the default port of the security mode.
		/// </summary>
		public string Connect(string serverName, int serverPort, TlsParameters parameters, SslMode security)
		{
			return Connect(serverName, serverPort, parameters, security, activeSettings.SslUpgradeType);
		}

		internal string Connect(string serverName, int serverPort, TlsParameters parameters, SslMode security, FtpSecureUpgradeType upgradeType)
		{
			IAsyncResult asyncResult = BeginConnectCore(serverName, serverPort, parameters, security, upgradeType, null, null);
			return EndConnect(asyncResult);
		}

		#endregion

		#region Operation lock

		/// <summary>
		/// Starts an operation: one operation (and what it calls) at a time; a call from another
		/// thread while one runs fails.
		/// </summary>
		private void EnterOperation()
		{
			lock (syncLock)
			{
				if (state == FtpState.Disposed)
					throw new ObjectDisposedException(ProtocolName);
				if (operationDepth > 0 && operationOwner != Thread.CurrentThread && operationOwner != null)
					throw new InvalidOperationException("Another operation is pending.");
				operationOwner = Thread.CurrentThread;
				operationDepth++;
				isBusy = true;
			}
		}

		private void LeaveOperation()
		{
			lock (syncLock)
			{
				if (operationDepth > 0)
					operationDepth--;
				if (operationDepth == 0)
				{
					operationOwner = null;
					isBusy = false;
					abortRequested = false;
					if (state == FtpState.Processing || state == FtpState.Sending || state == FtpState.Reading)
						SetState(FtpState.Ready);
				}
			}
		}

		internal object GetLock()
		{
			return syncLock;
		}

		/// <summary>Ends an operation that failed: the connection closes when the failure broke it.</summary>
		private void ResetState(Exception error)
		{
			HandleError(error);
			LeaveOperation();
		}

		private void HandleError(Exception error)
		{
			FtpException ftpError = error as FtpException;
			bool broken = error is IOException || error is System.Net.Sockets.SocketException || error is TlsException || error is ProxySocketException;
			if (ftpError != null)
			{
				switch (ftpError.Status)
				{
					case FtpExceptionStatus.ConnectionClosed:
					case FtpExceptionStatus.SocketError:
					case FtpExceptionStatus.ReceiveFailure:
					case FtpExceptionStatus.SendFailure:
					case FtpExceptionStatus.Timeout:
					case FtpExceptionStatus.ServerProtocolViolation:
						broken = true;
						break;
				}
			}
			if (broken && controlChannel != null)
			{
				WriteLog(LogLevel.Info, "Info", "Closing connection after an error: {0}", error.Message);
				CloseConnection(CloseReason.ConnectionError);
			}
		}

		internal void EnsureConnected()
		{
			if (state == FtpState.Disposed)
				throw new ObjectDisposedException(ProtocolName);
			if (!isConnected || controlChannel == null)
				throw new InvalidOperationException("Not connected to the server.");
		}

		/// <summary>The control connection is open (the session may still be logging in).</summary>
		private void EnsureChannel()
		{
			if (controlChannel == null)
				throw new InvalidOperationException("Not connected to the server.");
		}

		internal void ThrowIfAborted()
		{
			if (abortRequested)
				throw new FtpException("The operation was aborted.", FtpExceptionStatus.OperationAborted);
		}

		/// <summary>Asks a running transfer to stop; it ends with an OperationAborted FtpException.</summary>
		public void Abort()
		{
			lock (syncLock)
			{
				if (isBusy)
					abortRequested = true;
			}
		}

		#endregion

		#region State and connection

		private void SetState(FtpState newState)
		{
			FtpState oldState;
			lock (syncLock)
			{
				oldState = state;
				if (oldState == newState || oldState == FtpState.Disposed)
					return;
				state = newState;
			}
			FtpStateChangedEventHandler handler = StateChanged;
			if (handler != null)
				handler(this, new FtpStateChangedEventArgs(oldState, newState));
		}

		/// <summary>Closes the control connection (and a data connection left open).</summary>
		private void CloseConnection(CloseReason reason)
		{
			FtpControlConnection channel;
			lock (syncLock)
			{
				channel = controlChannel;
				controlChannel = null;
				isConnected = false;
				isSecured = false;
				clientAuthenticated = false;
				sslMode = SslMode.None;
				currentTransferType = -1;
				activeTransferMode = FtpTransferMode.Stream;
				featureList = null;
				supportedExtensions = 0;
				sizeSupport = mdtmSupport = SupportLevel.Unknown;
			}
			FtpDataConnection data = dataConnection;
			dataConnection = null;
			if (data != null)
				data.CloseConnection(CloseReason.WithCC);
			if (channel != null)
				channel.Close();
			if (state != FtpState.Disposed)
				SetState(FtpState.Disconnected);
		}

		/// <summary>Called by the control connection before it opens its socket.</summary>
		internal void PrepareConnect()
		{
			SetState(FtpState.Connecting);
		}

		internal void OnWaiting()
		{
			ThrowIfAborted();
		}

		internal bool IsOpen
		{
			get { return isConnected; }
		}

		internal bool IsControlChannelSecure
		{
			get { return isSecured; }
		}

		bool IFtpSession.IsControlChannelSecure
		{
			get { return controlChannel != null && controlChannel.SecureSocket != null; }
		}

		internal bool IsDataChannelSecure
		{
			get { return isSecured && dataChannelSecured; }
		}

		internal FtpNamingFormat SecurityMechanism
		{
			get { return namingFormat; }
		}

		internal int ReadBufferSize
		{
			get { return base.InstanceId; }
		}

		void IFtpSession.ValidateCertificate(SslCertificateValidationEventArgs e)
		{
			EventHandler<SslCertificateValidationEventArgs> handler = ValidatingCertificate;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>Lets the caller accept or reject the server's certificate.</summary>
		public event EventHandler<SslCertificateValidationEventArgs> ValidatingCertificate;

		/// <summary>The address of the server the control connection talks to.</summary>
		private IPEndPoint GetServerEndPoint()
		{
			IPEndPoint endPoint = controlChannel.RawSocket.RemoteEndPoint as IPEndPoint;
			if (endPoint == null)
				return new IPEndPoint(IPAddress.None, ServerPort);
			return endPoint;
		}

		#endregion

		#region Commands and replies

		/// <summary>Sends one command line; display (when given) is what the log and events show instead (a password masked).</summary>
		private void WriteCommand(string command, string display)
		{
			EnsureChannel();
			SetState(FtpState.Sending);
			byte[] line = GetEffectiveEncoding().GetBytes(command + "\r\n");
			WriteLog(LogLevel.Info, "Command", display);
			controlChannel.SendRaw(line);
			lastSendTick = Environment.TickCount;
			OnCommandSent(display);
			SetState(FtpState.Reading);
		}

		private void WriteCommand(string command)
		{
			WriteCommand(command, command);
		}

		/// <summary>
		/// Reads the next final reply (a 1xx reply is returned too when group is 1 or 0). A group
		/// other than 0 is the reply class expected; another class ends in an FtpException.
		/// </summary>
		private FtpResponse ReadResponse(int group)
		{
			EnsureChannel();
			SetState(FtpState.Reading);
			// The control connection gives up after a second without data; the wait goes on until
			// the session's timeout (-1: none).
			int start = Environment.TickCount;
			FtpResponse response;
			while ((response = controlChannel.ReadResponse()) == null)
			{
				if (timeout > 0 && Environment.TickCount - start > timeout)
					throw new FtpException("Timeout exceeded while waiting for a server response.", FtpExceptionStatus.Timeout);
			}
			idleSinceTick = null;
			if (group != 0 && response.Group != group)
			{
				SetState(FtpState.Ready);
				throw new FtpException(response);
			}
			if (response.Group != 1)
				SetState(FtpState.Ready);
			return response;
		}

		/// <summary>A reply line unwrapped from a protected (MIC/ENC) reply; plain replies are left alone.</summary>
		internal bool UnwrapProtectedReply(ref string line)
		{
			return false;
		}

		/// <summary>Sets the TYPE of the data transfers when the server has another.</summary>
		private void SetTransferType(FtpTransferType type)
		{
			if (currentTransferType == (int)type)
				return;
			WriteCommand(type == FtpTransferType.Ascii ? "TYPE A" : "TYPE I");
			ReadResponse(2);
			currentTransferType = (int)type;
		}

		#endregion

		#region Logging

		internal void WriteLog(LogLevel level, string area, string format, params object[] args)
		{
			IVerboseLogger logger = LogWriter;
			if (logger == null || level < logger.Level)
				return;
			string message = args == null || args.Length == 0 ? format : string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
			logger.Write(level, GetType(), base.InstanceId, area, message);
		}

		internal void LogData(LogLevel level, string area, string message, byte[] buffer, int offset, int length)
		{
			IVerboseLogger logger = LogWriter;
			if (logger == null || level < logger.Level)
				return;
			logger.Write(level, GetType(), base.InstanceId, area, message, buffer, offset, length);
		}

		#endregion

		#region Events

		internal void OnResponseRead(string line)
		{
			WriteLog(LogLevel.Info, "Response", line);
			FtpResponseReadEventHandler handler = ResponseRead;
			if (handler != null)
				handler(this, new FtpResponseReadEventArgs(line));
		}

		private void OnCommandSent(string command)
		{
			FtpCommandSentEventHandler handler = CommandSent;
			if (handler != null)
				handler(this, new FtpCommandSentEventArgs(command));
		}

		internal void OnListItemReceived(FtpListItemReceivedEventArgs e)
		{
			FtpListItemReceivedEventHandler handler = ListItemReceived;
			if (handler != null)
				handler(this, e);
			EventHandler<ListRemoteItemEventArgs> itemHandler = listRemoteItemHandler;
			if (itemHandler != null)
				itemHandler(this, e);
		}

		private EventHandler<ListRemoteItemEventArgs> listRemoteItemHandler;
		private EventHandler<FileTransferIssueEventArgs> fileTransferIssueHandler;
		private EventHandler<DirectoryTraversingEventArgs> traversingHandler;
		private EventHandler<FileTransferProgressEventArgs> transferProgressHandler;
		private EventHandler<DeleteProgressChangedEventArgs> deleteProgressHandler;

		event EventHandler<ListRemoteItemEventArgs> IFtpClient.ListItemReceived
		{
			add { listRemoteItemHandler += value; }
			remove { listRemoteItemHandler -= value; }
		}

		event EventHandler<FileTransferIssueEventArgs> IFtpClient.FileTransferIssue
		{
			add { fileTransferIssueHandler += value; }
			remove { fileTransferIssueHandler -= value; }
		}

		event EventHandler<DirectoryTraversingEventArgs> IFtpClient.Traversing
		{
			add { traversingHandler += value; }
			remove { traversingHandler -= value; }
		}

		event EventHandler<FileTransferProgressEventArgs> IFtpClient.TransferProgressChanged
		{
			add { transferProgressHandler += value; }
			remove { transferProgressHandler -= value; }
		}

		event EventHandler<DeleteProgressChangedEventArgs> IFtpClient.DeleteProgressChanged
		{
			add { deleteProgressHandler += value; }
			remove { deleteProgressHandler -= value; }
		}

		internal bool HasTraversingSubscribers
		{
			get { return Traversing != null || traversingHandler != null; }
		}

		internal bool HasTransferProgressSubscribers
		{
			get { return TransferProgressChanged != null || transferProgressHandler != null || TransferProgress != null; }
		}

		internal bool HasDeleteProgressSubscribers
		{
			get { return DeleteProgressChanged != null || deleteProgressHandler != null; }
		}

		internal void OnTraversing(FtpTraversingEventArgs e)
		{
			EventHandler<FtpTraversingEventArgs> handler = Traversing;
			if (handler != null)
				handler(this, e);
			EventHandler<DirectoryTraversingEventArgs> other = traversingHandler;
			if (other != null)
				other(this, e);
		}

		internal void OnTransferProgressChanged(FtpTransferProgressChangedEventArgs e)
		{
			EventHandler<FtpTransferProgressChangedEventArgs> handler = TransferProgressChanged;
			if (handler != null)
				handler(this, e);
			EventHandler<FileTransferProgressEventArgs> other = transferProgressHandler;
			if (other != null)
				other(this, e);
		}

		internal void OnDeleteProgressChanged(FtpDeleteProgressChangedEventArgs e)
		{
			EventHandler<FtpDeleteProgressChangedEventArgs> handler = DeleteProgressChanged;
			if (handler != null)
				handler(this, e);
			EventHandler<DeleteProgressChangedEventArgs> other = deleteProgressHandler;
			if (other != null)
				other(this, e);
		}

		internal void OnProblemDetected(FtpProblemDetectedEventArgs e)
		{
			EventHandler<FtpProblemDetectedEventArgs> handler = ProblemDetected;
			if (handler != null)
				handler(this, e);
			EventHandler<FileTransferIssueEventArgs> other = fileTransferIssueHandler;
			if (other != null)
				other(this, e);
		}

		internal void OnBatchProblemDetected(FileProblemArgs e)
		{
			FtpMultiFileTransferProblemDetectedEventHandler handler = BatchTransferProblemDetected;
			if (handler != null)
				handler(this, new FtpMultiFileTransferProblemDetectedEventArgs(e));
		}

		private void RaiseDeleteProgress(DeleteProgressState progressState, CommandCompletion completion)
		{
			if (HasDeleteProgressSubscribers)
				OnDeleteProgressChanged(new FtpDeleteProgressChangedEventArgs(progressState, completion));
		}

		private void RaiseDirectoryScanning(DirectoryScanningState scanningState, CommandCompletion completion)
		{
			if (HasTraversingSubscribers)
				OnTraversing(new FtpTraversingEventArgs(scanningState, completion));
		}

		private void RaiseTransferProgress(FileTransferProgressState progressState, CommandCompletion completion)
		{
			if (HasTransferProgressSubscribers)
				OnTransferProgressChanged(new FtpTransferProgressChangedEventArgs(progressState, completion, completion.CurrentFileBytesTransferred, 0));
		}

		/// <summary>
		/// Reports the bytes of a running transfer: at its end (final) and at most every 200 ms
		/// otherwise, through TransferProgressChanged and the older TransferProgress.
		/// </summary>
		private void ReportTransferred(bool final, long transferred, CommandCompletion completion, ref long lastReported, ref long lastTime, ref int tickCount)
		{
			int now = Environment.TickCount;
			if (!final && now - tickCount < 200)
				return;
			int sinceLast = (int)(transferred - lastReported);
			long elapsed = now - tickCount;
			tickCount = now;
			lastReported = transferred;
			lastTime += elapsed;
			completion.CurrentFileBytesTransferred = transferred;
			FtpTransferProgressEventHandler handler = TransferProgress;
			if (handler != null)
				handler(this, new FtpTransferProgressEventArgs(transferState, final, completion.RemotePath, completion.LocalPath, completion.CurrentFileBytesTotal, transferred, sinceLast, 0));
			if (HasTransferProgressSubscribers)
				OnTransferProgressChanged(new FtpTransferProgressChangedEventArgs(FileTransferProgressState.TransferringData, completion, transferred, sinceLast));
		}

		internal void RaiseMultiFileTransfer(FtpMultiFileTransferOperation operation, CommandCompletion completion)
		{
			FtpMultiFileTransferProgressEventHandler handler = BatchTransferProgress;
			if (handler != null)
				handler(this, new FtpMultiFileTransferProgressEventArgs(operation, new FtpTransferProgressChangedEventArgs(FileTransferProgressState.TransferringData, completion, completion.CurrentFileBytesTransferred, 0)));
		}

		/// <summary>Whether the size of a download is still to be asked (SIZE) for its progress.</summary>
		private static bool IsSizeUnknown(CommandCompletion completion)
		{
			return completion.Item == null || completion.Item.Length < 0;
		}

		/// <summary>The link handling the old multi-file options ask for.</summary>
		private static LinkFollowMode GetLinkFollowMode(FtpMultiFileTransferOptions options)
		{
			if ((options & FtpMultiFileTransferOptions.ThrowExceptionOnLinks) != 0)
				return LinkFollowMode.ThrowException;
			if ((options & FtpMultiFileTransferOptions.SkipLinks) != 0)
				return LinkFollowMode.SkipLinks;
			return LinkFollowMode.FollowLinks;
		}

		/// <summary>Sends NOOP now and then on the control connection during a long transfer when the settings ask for it.</summary>
		private void KeepAliveDuringTransfer()
		{
			if (!activeSettings.KeepAliveDuringTransfer)
				return;
			int now = Environment.TickCount;
			if (lastSendTick != null && now - lastSendTick.Value < activeSettings.keepAliveTransferIntervalMs)
				return;
			WriteCommand("NOOP");
			lastSendTick = now;
		}

		#endregion
	}
}
