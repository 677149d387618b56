using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using AlsaVia.FileSystem;
using AlsaVia.Net;
using AlsaVia.Security;


namespace AlsaVia.Net
{
	/// <summary>
	///		Provides methods for sending, receiving, and managing files on a remote server.
	/// </summary>
	/// <remarks>
	///		<block subset="none">
	///			<para>
	///			<see cref="Ftp" qualify="true">Ftp</see> implements a file transfer client based on the File Transfer Protocol
	///			as outlined in <see href="http://www.opengroup.org/onlinepubs/9629399/toc.htm">X/Open CAE Specification: Protocols
	///			for X/Open PC Interworking: File Transfer, Access and Management (FTAM)</see>
	///			(X/Open document reference C209, ISBN 1-85912-074-2),
	///			<see href="http://www.w3.org/Protocols/rfc959/">RFC 959 - File Transfer Protocol (FTP)</see>,
	///			<see href="http://www.w3.org/Protocols/rfc1068/RFC1068.html">RFC 1068 - Background File Transfer Program (BFTP)</see>,
	///			<see href="http://www.w3.org/Protocols/rfc2228/rfc2228.html">RFC 2228 - FTP Security Extensions</see>,
	///			<see href="http://www.w3.org/Protocols/rfc2389/rfc2389.html">RFC 2389 - Feature negotiation mechanism for FTP</see>,
	///			<see href="http://www.ietf.org/rfc/rfc2428.txt">RFC 2428 - FTP Extensions for IPv6 and NATs</see>,
	///			<see href="http://www.ietf.org/rfc/rfc2577.txt">RFC 2577 - FTP Security Considerations</see>,
	///			<see href="http://www.ietf.org/rfc/rfc3207.txt">RFC 3207 - SMTP Service Extension for Secure SMTP over Transport Layer Security</see>,
	///			<see href="http://www.ietf.org/rfc/rfc4217.txt">RFC 4217 - Securing FTP with TLS</see> and
	///			<see href="http://www.ietf.org/internet-drafts/draft-murray-auth-ftp-ssl-16.txt">Securing FTP with TLS (IETF Draft)</see>.
	///			</para>
	///		</block>
	/// </remarks>
	public partial class Ftp : NetConnection, IDisposable, IFtpSession, IFtpClient
	{
		#region Member fields and methods

        #region Message and response tagging algorithms
        private FtpResponse ExecuteCommand(String command, CommandCompletion completion)
        {
            // The lock is optional because callers running a larger operation already hold it.
            // Taking it again here would nest the lock.
            if (completion.IsLocking)
                EnterOperation();

            bool completed = false;

            try
            {
                EnsureConnected();

                // Progress events are raised only for a standalone operation that asked for them.
                // During a batch, the batch itself reports progress.
                if (completion.IsForSingleOperation && completion.IsRemoteDelete)
                {
                    // The async state is captured before any event is raised, so handlers see the
                    // caller's state object.
                    completion.UserState = asyncOperation == null ? null : ((IAsyncResult)asyncOperation).AsyncState;
                    if (command.StartsWith("DELE", StringComparison.Ordinal))
                        RaiseDeleteProgress(DeleteProgressState.StartFile, completion);

                    if (command.StartsWith("RMD", StringComparison.Ordinal))
                        RaiseDeleteProgress(DeleteProgressState.StartDirectoryBackward, completion);
                }

                WriteCommand(command);

                // the server can respond with a preliminary response but must give a final response as well
                FtpResponse response = ReadResponse(2);
                // The flag is set only after a final reply is read. The finally block then counts
                // the file and reports completion only when the command really succeeded.
                completed = true;

                return response;
            }
            catch (Exception e)
            {
                HandleError(e);
                throw;
            }
            finally
            {
                // The lock is released before progress events are raised, so handlers may issue
                // their own commands without deadlocking.
                if (completion.IsLocking)
                    LeaveOperation();

                if (completed && completion.IsForSingleOperation && completion.IsRemoteDelete)
                {
                    completion.FilesProcessed += 1;
                    completion.FilesTransferred += 1;

                    // Let subscribers know a portion of the transfer has been completed
                    if (command.StartsWith("DELE", StringComparison.Ordinal))
                        RaiseDeleteProgress(DeleteProgressState.Success, completion);

                    if (command.StartsWith("RMD", StringComparison.Ordinal))
                        RaiseDeleteProgress(DeleteProgressState.Success, completion);
                    // FinishedDeleting is raised after any successful single-operation command,
                    // not only DELE or RMD.
                    RaiseDeleteProgress(DeleteProgressState.Success, completion);
                }
            }
        }
        #endregion Message and response tagging algorithms

        #region Message tagging algorithms
		private static FtpException CreateException(String message, Exception innerException)
		{
			return new FtpException(message,
				innerException, FtpExceptionStatus.OperationFailure);
		}
		#endregion Message tagging algorithms

        #region Login tagging algorithms

        private String LoginCore(string userName, string password, string account)
        {
            // The whole USER/PASS/ACCT exchange runs under one command lock, so no other command
            // can interleave on the control channel.
            EnterOperation();

            try
            {
                EnsureConnected();

                // Without a user name, log in anonymously
                if (userName == null)
                {
                    userName = "anonymous";

                    if (password == null)
                        password = "guest";
                }

                FtpResponse Response = null;

                // At most two USER attempts are made. The second happens only after the server
                // rejects the first with 530 asking for a host name and then accepts a HOST
                // command.
                for (int i = 0; i < 2; ++i)
                {
                    WriteCommand("USER " + userName + accountName);

                    if (accountName != null && accountName.Length != 0)
                    {
                        do
                        {
                            try
                            {
                                Response = ReadResponse(0);
                                break;
                            }
                            catch (FtpException e)
                            {
                                if (e.Status != FtpExceptionStatus.ServerProtocolViolation)
                                    throw;

                                // A protocol violation while reading the reply to USER is treated
                                // as noise on the control channel: the channel state is reset and
                                // the reply is read again. Any other failure ends the login.
                                controlChannel.ResetState();
                            }

                        } while (Response == null);
                    }
                    else
                        Response = ReadResponse(0);

                    // If the server logged us in without a password, we are done
                    if (Response.Group == 2)
                    {
                        ResetSession(userName, false);
                        return Response.Raw;
                    }

                    // indicates that the FTP PASS command is required to log in
                    if (Response.Group == 3)
                        break;

                    // Some servers require the HOST command naming the FTP server. Check for this.
                    if ((i == 0) && (Response.Code == 530) && (-1 != Response.Description.IndexOf("hostname is expected", StringComparison.Ordinal)) && ParameterValidator.ParseIPAddress(ServerName, DefaultPort) == null)
                    {
                        WriteCommand("HOST " + ServerName);

                        FtpResponse HostResponse = ReadResponse(0);

                        // After HOST is accepted, the loop repeats USER. If HOST is rejected, the
                        // original 530 reply is thrown.
                        if (HostResponse.Group == 2)
                            continue;
                    }

                    throw new FtpException(Response);
                }

                // The naming format is changed for one server, identified by text in the USER
                // reply. This must happen before PASS, while Response still holds that reply.
                if (-1 != Response.Raw.IndexOf("edi.pubnet.org", StringComparison.Ordinal))
                    namingFormat = FtpNamingFormat.BrokenPassive;

                String PassCommand = null;
                AlsaVia.Security.HashingAlgorithm alg;
                int c_shuffleCount;

                // The response may carry a one-time password challenge; if so, answer it
                PassCommand = FtpResponseParser.ParseOtpChallenge(Response, out alg, out c_shuffleCount);

                if (PassCommand != null)
                {
                    // With a challenge, the plain password is replaced by the computed response.
                    // The command is sent unmasked because the response is single-use.
                    password = OtpCalculator.ComputeOtp(alg, c_shuffleCount, password, PassCommand);
                    PassCommand = "PASS " + password + passwordSuffix;
                    WriteCommand(PassCommand);
                }
                else
                {
                    string s1 = "PASS " + password + passwordSuffix;

                    // The logged form keeps "PASS " and turns every later character into '*', so
                    // its length matches the real command. For a 6-character password and an empty
                    // suffix, s1 has 11 characters and s2 is "PASS ******".
                    string s2 = "PASS ".PadRight(s1.Length, '*');

                    // The real command goes to the server and only the masked copy can appear in
                    // logs.
                    WriteCommand(s1, s2);
                }

                Response = ReadResponse(0);

                if (Response.Group == 2)
                {
                    // Some server banners in the PASS reply switch the naming format. The match is
                    // only at position 0 of the description, and the two spellings are checked
                    // separately because the comparison is ordinal and case-sensitive.
                    if (0 == Response.Description.IndexOf("Connect:Enterprise UNIX", StringComparison.Ordinal))
                        namingFormat = FtpNamingFormat.BrokenGetAccount;
                    else if (0 == Response.Description.IndexOf("CONNECT:Enterprise for UNIX", StringComparison.Ordinal))
                        namingFormat = FtpNamingFormat.BrokenGetAccount;

                    // ResetSession must follow the naming-format change, so the new session starts
                    // with the adjusted format.
                    ResetSession(userName, true);

                    return Response.Raw;
                }

                // If the server requires it, send the ACCT command.
                if (Response.Group != 3)
                    throw new FtpException(Response);

                // When the server asks for ACCT and the caller gave no account, a placeholder
                // account is sent rather than failing locally.
                if (account == null)
                    account = "unknown";

                WriteCommand("ACCT " + account);
                Response = ReadResponse(0);

                if (Response.Group != 2)
                    throw new FtpException(Response);

                ResetSession(userName, true);
                return Response.Raw;
            }
            catch (Exception e)
            {
                // HandleException runs before the rethrow, so the connection state is handled
                // while the command lock is still held. The finally block releases the lock
                // afterwards.
                HandleError(e);
                throw;
            }
            finally
            {
                LeaveOperation();
            }
        }

        #endregion Login tagging algorithms

        #region Misc. tagging methods1

		/// <summary>
		///		Clears the command channel so that subsequent commands are sent in plaintext.
		/// </summary>
		[MethodStyle]
		public void ClearCommandChannel()
		{
			ClearCommandChannelCore();
		}
        /// <summary>Clears the command channel so that subsequent commands are sent in plaintext.</summary>
        private void ClearCommandChannelCore()
        {
            TlsSocket socket = null;
            TlsOptions previousOptions = 0;

            // Synchronize with other commands
            EnterOperation();

            try
            {
                EnsureConnected();

                // A control channel without a TLS socket cannot be cleared. This is rejected
                // before anything is changed or sent.
                socket = controlChannel.SecureSocket;

                if (socket == null)
                    throw new System.InvalidOperationException("TLS/SSL is not currently in use.");

                // The original options are saved so the finally block can restore them if CCC
                // fails. The socket is then still in use with its old behaviour.
                previousOptions = socket.Parameters.Options;

                // Data-channel protection is turned off before CCC, and data-channel security is
                // then updated to match.
                SetProtectedTransfer(false);

                UpdateDataChannelSecurity(dataChannelSecured);
                socket.Parameters.Options |= TlsOptions.StayConnected;

                // Unless ForceActiveCcc is set, the TLS layer is told to shut down explicitly when
                // CCC completes.
                if (!activeSettings.ForceActiveCcc)
                    socket.Parameters.Options |= TlsOptions.SilentClose;

                WriteCommand("CCC");

                // Only a 2xx reply to CCC lets the code drop TLS. A failure throws before StopTls,
                // so the encrypted channel stays in place.
                ReadResponse(2);

                // Dispose of the TlsSocket if the CCC command was issued safely
                controlChannel.StopTls();

                // Prevent the finally branch from restoring the old options
                socket = null;

                // And say we are no longer using encryption to the client
                isSecured = false;
            }
            catch (Exception e)
            {
                HandleError(e);
                throw;
            }
            finally
            {
                if (socket != null)
                    socket.Parameters.Options = previousOptions;

                LeaveOperation();
            }
        }
        #endregion Misc. tagging methods1

        #region Rename methods

		/// <summary>
		///		Renames the specified file.
		/// </summary>
		/// <param name="fromPath">The path to the file being renamed.</param>
		/// <param name="toPath">The new path of the file.</param>
		/// <remarks>
		///		<block subset="none" type="note">
		///			Failure to rename a file does not terminate a file transfer.
		///			The file will continue transferring to the specified
		///			output.
		///		</block>
		/// </remarks>
		[MethodStyle]
		public void Rename(String fromPath, String toPath)
		{
			if (fromPath == null)
				throw new ArgumentNullException("fromPath", "Path cannot be null.");

			if (fromPath.IndexOfAny(InvalidPathChars) > -1)
				throw new ArgumentException("Illegal characters in path.", "fromPath");

			if (fromPath.Length == 0)
				throw new ArgumentException("Path cannot be empty.", "fromPath");

			if (toPath == null)
				throw new ArgumentNullException("toPath", "Path cannot be null.");

			if (toPath.IndexOfAny(InvalidPathChars) > -1)
				throw new ArgumentException("Illegal characters in path.", "toPath");

			if (toPath.Length == 0)
				throw new ArgumentException("Path cannot be empty.", "toPath");

			RenameCore(fromPath, toPath);
		}
        /// <summary>
        ///		Renames the specified file.
        /// </summary>
        /// <param name="fromPath">The path to the file being renamed.</param>
        /// <param name="toPath">The new path of the file.</param>
        private void RenameCore(String fromPath, String toPath)
        {
            // Synchronize with other commands
            EnterOperation();

            try
            {
                EnsureConnected();

                // RNFR must get a 3xx reply before RNTO is sent. A failed RNFR throws, so RNTO is
                // never sent on its own.
                WriteCommand("RNFR " + fromPath);
                ReadResponse(3);

                WriteCommand("RNTO " + toPath);
                ReadResponse(2);
            }
            catch (Exception e)
            {
                HandleError(e);
                throw;
            }
            finally
            {
                LeaveOperation();
            }
        }
		#endregion Rename methods

        #region Raw item list methods
		/// <summary>
		///		Returns a list of the specified remote directory's items.
		/// </summary>
		/// <returns>An array of strings.</returns>
		/// <remarks>
		///		This method returns a raw listing of a directory's items.<note> For a machine-readable
		///		list (if the server supports it) use the <see cref="GetList()" qualify="true"/> method.</note>
		///		You do not need to log in to use this method. If not already logged in, the <see cref="Connect()" qualify="true"/> method
		///		will automatically establish a connection.
		///		<para>
		///			This method does not set the type of transfer (ASCII or binary) because it returns a list of item names.
		///			New users usually expect a list to be returned using the same transfer mode used for the files within the
		///			directory. To ensure the correct transfer mode, set the required mode using the
		///			<see cref="Ftp.TransferMode" qualify="true"/> method before using this method.
		///		</para>
		/// </remarks>
		[MethodStyle]
		public String[] GetRawList(String arguments, FtpListingType listingType)
		{
			return GetRawListCore(arguments, listingType);
		}

        /// <summary>
        ///		Returns a list of the specified remote directory's items.
        /// </summary>
        /// <returns>An array of strings.</returns>
        /// <remarks>
        ///		This method returns a raw listing of a directory's items.<note> For a machine-readable
        ///		list (if the server supports it) use the <see cref="GetList()" qualify="true"/> method.</note>
        ///		You do not need to log in to use this method. If not already logged in, the <see cref="Connect()" qualify="true"/> method
        ///		will automatically establish a connection.
        ///		<para>
        ///			This method does not set the type of transfer (ASCII or binary) because it returns a list of item names.
        ///			New users usually expect a list to be returned using the same transfer mode used for the files within the
        ///			directory. To ensure the correct transfer mode, set the required mode using the
        ///			<see cref="Ftp.TransferMode" qualify="true"/> method before using this method.
        ///		</para>
        /// </remarks>
        private String[] GetRawListCore(String arguments, FtpListingType listingType)
        {
            // The lock is taken outside the try block. On a setup failure the catch releases it,
            // and on success TransferData is left to release it.
            EnterOperation();

            String command;
            FtpListingStream sequencer;

            ArrayList list = new ArrayList();

            try
            {
                EnsureConnected();

                switch (listingType)
                {
                    // An undefined listing type is rejected before any command is sent.
                    default:
                        throw new ArgumentException("Unknown listing type.", "listingType");

                    case FtpListingType.List:
                    {
                        command = "LIST";

                        // ForceListHiddenFiles adds "-la" before the caller's arguments. The
                        // command becomes, for example, "LIST -la /dir".
                        if (activeSettings.ForceListHiddenFiles)
                            command += " -la";

                        break;
                    }
                    case FtpListingType.MachineProcessingList:
                    {
                        // Only MLSD arguments are quoted, because MLSD takes a single path rather
                        // than free-form options.
                        arguments = QuotePath(arguments);

                        command = "MLSD";

                        break;
                    }
                    case FtpListingType.NameList:
                    {
                        command = "NLST";

                        break;
                    }
                }

                // Add the arguments for the command if any where specified
                if (arguments != null && arguments.Length > 0)
                    command += " " + arguments;

                sequencer = new FtpListingStream(this, listingType, list);
            }
            catch (Exception e)
            {
                LeaveOperation();
                HandleError(e);
                throw;
            }

            // The transfer fills the list through the listing stream, which holds the list. The
            // array is built only after the transfer returns, so a failed transfer throws instead
            // of returning a partial list.
            DownloadStreamCore(command, true, sequencer, 0, null,
                CreatePathCompletion(null));
            // Disposing passes on a last line that the server sent without a newline.
            sequencer.Dispose();

            return (String[])list.ToArray(typeof(String));
        }

        #endregion Raw item list methods

        #region Item list methods

        /// <summary>
        ///		Returns a list of the specified remote directory's items.
        /// </summary>
        /// <returns>An array of strings.</returns>
        /// <remarks>
        ///		This method returns a raw listing of a directory's items.<note> For a machine-readable
        ///		list (if the server supports it) use the <see cref="GetList()" qualify="true"/> method.</note>
        ///		You do not need to log in to use this method. If not already logged in, the <see cref="Connect()" qualify="true"/> method
        ///		will automatically establish a connection.
        ///		<para>
        ///			This method does not set the type of transfer (ASCII or binary) because it returns a list of item names.
        ///			New users usually expect a list to be returned using the same transfer mode used for the files within the
        ///			directory. To ensure the correct transfer mode, set the required mode using the
        ///			<see cref="Ftp.TransferMode" qualify="true"/> method before using this method.
        ///		</para>
        /// </remarks>
        [MethodStyle]
        public FtpItemCollection GetList(String arguments)
        {
            return GetListCore(arguments, CreatePathCompletion(null));
        }

        /// <summary>
        ///		Returns a list of the current remote directory's items.
        /// </summary>
        /// <returns>An <see cref="FtpItemCollection" qualify="true"/> object.</returns>
        /// <remarks>
        ///		This method returns a machine-readable listing of a directory's contents, and the
        ///		contents of all of its subdirectories. This method automatically detects the directory
        ///		list style used on the remote host and uses the correct parsing algorithms to return an
        ///		<see cref="FtpItemCollection" qualify="true"/> containing zero or more <see cref="FtpItem" qualify="true"/>.
        ///		<p>
        ///			For actual file transfers, use the <see cref="PutFiles(String, String, FtpMultiFileTransferOptions)"/> and
        ///			<see cref="GetFiles(String, String, FtpMultiFileTransferOptions)"/> methods.
        ///		</p>
        /// </remarks>
        [MethodStyle]
        public FtpItemCollection GetList()
        {
            return GetList((String)null);
        }
        /// <summary>
        ///		Returns a list of the specified remote directory's items.
        /// </summary>
        /// <returns>An <see cref="FtpItemCollection" qualify="true"/> object.</returns>
        internal FtpItemCollection GetListCore(String arguments, CommandCompletion completion)
        {
            if (completion.IsLocking)
                EnterOperation();

            String command;
            FtpListParser sequencer;

            FtpItemCollection items = new FtpItemCollection();

            // Determine if the server supports the MLSD command;
            // if not, use LIST - LIST is required for compliant FTP servers.
            FtpListingType listingType;

            try
            {
                EnsureConnected();

                // MLSD is used only when the server advertises it and it is also enabled locally.
                // Both bit sets must include the flag.
                if ((supportedExtensions & enabledExtensions & FtpExtensions.MachineProcessingList) != 0)
                {
                    command       = "MLSD";

                    arguments = QuotePath(arguments);

                    listingType = FtpListingType.MachineProcessingList;
                }
                else
                {
                    command = "LIST";

                    if (activeSettings.ForceListHiddenFiles)
                        command += " -la";

                    listingType = FtpListingType.List;
                }

                // Add the arguments for the command if any where specified
                if (arguments != null && arguments.Length > 0)
                    command += " " + arguments;

                sequencer = new FtpListParser(items, listingType, this,
                    completion);
            }
            catch (Exception e)
            {
                // On setup failure, the lock is released only if this call took it, mirroring the
                // conditional lock above.
                if (completion.IsLocking)
                    LeaveOperation();

                HandleError(e);
                throw;
            }

            bool success = false;

            try
            {
                // A standalone listing raises the full pair of hierarchy and directory started
                // events. A listing inside a batch instead sets isBatchListing, so that state is
                // visible while the transfer runs.
                if (completion.IsForSingleOperation)
                {
                    completion.UserState = asyncOperation == null ? null : ((IAsyncResult)asyncOperation).AsyncState;
                    RaiseDirectoryScanning(DirectoryScanningState.StartRecursing, completion);
                    RaiseMultiFileTransfer(FtpMultiFileTransferOperation.HierarchyRetrievalStarted, completion);

                    RaiseDirectoryScanning(DirectoryScanningState.StartRecursing, completion);
                    RaiseMultiFileTransfer(FtpMultiFileTransferOperation.DirectoryRetrievalStarted, completion);
                }
                else
                    isBatchListing = true;

                // Use a dummy completion object for the listing transfer to avoid interference.
                CommandCompletion listingCompletion = new CommandCompletion(FileTransferType.List, true, completion.IsLocking);
                listingCompletion.SetPaths(SizedItem.CreateFile(null, null, -1L), null, null);

                DownloadStreamCore(command, true, sequencer, 0L, null, listingCompletion);
                sequencer.Dispose();
                success = true;

                return items;
            }
            finally
            {
                // isBatchListing is cleared on every exit path, so a failed batch listing does not
                // leave the flag set.
                isBatchListing = false;

                if (completion.IsForSingleOperation)
                {
                    // Success fires the retrieved events in directory-then-hierarchy order.
                    // Failure fires only the failed events, then the exception propagates.
                    if (success)
                    {
                        RaiseDirectoryScanning(DirectoryScanningState.RecurseBackward, completion);
                        RaiseMultiFileTransfer(FtpMultiFileTransferOperation.DirectoryRetrieved, completion);

                        RaiseDirectoryScanning(DirectoryScanningState.Success, completion);
                        RaiseMultiFileTransfer(FtpMultiFileTransferOperation.HierarchyRetrieved, completion);
                    }
                    else
                    {
                        RaiseMultiFileTransfer(FtpMultiFileTransferOperation.DirectoryRetrievalFailed, completion);

                        RaiseMultiFileTransfer(FtpMultiFileTransferOperation.HierarchyRetrievalFailed, completion);
                    }
                }
            }
        }
        #endregion Item list methods

        #region File information methods

		/// <inheritdoc cref="GetItems(String, SearchMode)" />
		public FtpItemCollection GetItems(String remotePath)
        {	
			return GetItems(remotePath, SearchMode.Single);
		}


		/// <summary>
		///		Returns information about the specified remote path.
		/// </summary>
		/// <param name="remotePath">The path on the remote computer for which to retrieve information.</param>
		/// <param name="traversalMode">Determines what hierarchical levels of the remote path will be traversed.</param>
		/// <returns>An <see cref="FtpItemCollection" qualify="true"/> object.</returns>
		/// <overloads>
		///		Returns information about the specified remote path.
		/// </overloads>
		/// <example>
		///		<code>
		///			// Gets information about remote path
		///			FtpItemCollection itemCollection = Ftp.GetItems("/dir1/file1.txt");
		///		</code>
		///		<code><![CDATA[
		///			' Gets information about remote path
		///			Dim itemCollection As FtpItemCollection = Ftp.GetItems("/dir1/file1.txt")
		///		]]></code>
		/// </example>
		[MethodStyle]
        public FtpItemCollection GetItems(String remotePath,
			SearchMode traversalMode)
        {
			// Path and mode are checked separately first. The combined check then tests whether
			// this path style allows the chosen traversal.
			ValidateRemotePath(remotePath);
			EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");
			PathValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");

			WriteLog(LogLevel.Trace, "Batch", "Calling " +
				"GetItems(string = '{0}', TraversalMode = '{1}').", new Object[]{
				remotePath, traversalMode});

			return GetItemsCore(new RemotePathFileSet(remotePath, traversalMode,
				FileTransferType.List, false));
		}
        /// <summary>
        ///		Returns information about the specified remote path.
        /// </summary>
        /// <param name="set">The set of files to retrieve information about.</param>
        /// <returns>An <see cref="FtpItemCollection" qualify="true"/> object.</returns>
        /// <overloads>
        ///		Returns information about the specified remote path.
        /// </overloads>
        [MethodStyle]
        public FtpItemCollection GetItems(TransferFileList set)
		{
			if (set == null)
				throw new ArgumentNullException("set", "Set cannot be null.");

			WriteLog(LogLevel.Trace, "Batch", "Calling " +
				"GetItems(FileSet = '{0}').", new Object[]{set.BasePath});

			return GetItemsCore(new RemotePathFileSet(set));
		}
        /// <summary>
        ///		Returns information about the specified remote path.
        /// </summary>
        /// <param name="args">The set of files to retrieve information about.</param>
        /// <returns>An <see cref="FtpItemCollection" qualify="true"/> object.</returns>
        private FtpItemCollection GetItemsCore(RemotePathFileSet args)
		{
			EnterOperation();
			try
			{
				EnsureConnected();

				// The adapter is handed the caller's async state so events raised during
				// collection carry it.
				FtpFileTransferAdapter batchPoll = new FtpFileTransferAdapter(this, asyncOperation == null ? null : ((IAsyncResult)asyncOperation).AsyncState);

				return batchPoll.CollectItems(args, Settings.MultiFileLinkMode);
			}
			catch (Exception e)
			{
				HandleError(e);
				throw;
			}
			finally
			{
				LeaveOperation();
			}
		}
		#endregion File information methods

        #region Get files/items methods

		/// <summary>
		///		Downloads a single file from the remote host and writes the file to a stream.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="outputStream">The stream in which to copy the received file.</param>
		/// <param name="remoteOffset">The number of bytes to skip from the start of the file for which to begin the transfer.</param>
        /// <returns>The number of bytes transferred, exluding line termination characters sent in <see cref="Ftp"/>'s internal <see cref="FileTransferType.Text"/> mode.</returns>
		/// <remarks>
		///		<para>
		///		This method copies the file named by remotePath to the local stream named by localPath. If a file named by
		///		localPath already exists in the local filesystem it will be overwritten. This method does not throw an exception
		///		if the file does not exist on the remote host. It returns zero if the file was not transferred successfully.
		///		</para>
        /// <para>
        ///	This method uses <see cref="Ftp"/>'s internal transfer type.
        /// </para>
		/// </remarks>
		[MethodStyle]
        public Int64 GetFile(String remotePath, Stream outputStream, Int64 remoteOffset)
		{
			ValidateRemoteOffset(remotePath, remoteOffset);

			if (outputStream == null)
				throw new ArgumentNullException("outputStream", "Stream cannot be null.");

			return GetFileToStream(remotePath, outputStream, remoteOffset);
		}
        /// <summary>
		///		Downloads a single file from the remote host and writes the file to a stream.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="outputStream">The stream in which to copy the received file.</param>
		/// <param name="remoteOffset">The number of bytes to skip from the start of the file for which to begin the transfer.</param>
        /// <returns>The number of bytes transferred, exluding line termination characters sent in <see cref="Ftp"/>'s internal <see cref="FileTransferType.Text"/> mode.</returns>
        private Int64 GetFileToStream(String remotePath, Stream outputStream, Int64 remoteOffset)
        {
            // TransferData releases this lock. Only the early failure path here must release it
            // itself.
            EnterOperation();

            try
            {
                EnsureConnected();
            }
            catch (Exception e)
            {
                LeaveOperation();
                HandleError(e);
                throw;
            }

            return DownloadStreamCore("RETR " + remotePath, false, outputStream, remoteOffset, remotePath,
                CreateStreamTransferCompletion(FileTransferType.Download, remotePath, outputStream));
        }

        /// <summary>
		///		Downloads a single file from the remote host and saves it to the local file system.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="localPath">The full path (including filename) of the local file to create.</param>
		/// <param name="remoteOffset">The number of bytes to skip from the start of the file in which to begin the transfer.</param>
		/// <param name="localOffset">The number of bytes to skip from the start of the file in which to begin writing the data.</param>
        /// <returns>The number of bytes transferred, exluding any line termination characters sent in <see cref="Ftp"/>'s internal <see cref="FileTransferType.Text"/> mode.</returns>
		/// <remarks>
		///		<para>
		///		For FTP, this method copies the file named by <i>remotePath</i> to the local file named by <i>localPath</i>.
		///		If a file named by <i>localPath</i> already exists in the local filesystem it will be overwritten.
		///		This method does not throw an exception if the file does not exist on the remote host. It returns zero
		///		if the file was not transferred successfully.
		///		</para>
        /// <para>
        ///	This method uses <see cref="Ftp"/>'s internal transfer type.
        /// </para>
		/// </remarks>
		[MethodStyle]
        public Int64 GetFile(String remotePath, String localPath,
			Int64 remoteOffset, Int64 localOffset)
        {
			ValidateRemoteOffset(remotePath, remoteOffset);
			ValidateLocalTransfer(localPath, localOffset, 0L);

			return GetFileToLocal(remotePath, localPath, remoteOffset, localOffset,
				CreateTransferCompletion(FileTransferType.Download, remotePath, localPath));
		}
        /// <summary>
		///		Downloads a single file from the remote host and saves it to the local file system.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="localPath">The full path (including filename) of the local file to create.</param>
		/// <param name="remoteOffset">The number of bytes to skip from the start of the file in which to begin the transfer.</param>
		/// <param name="localOffset">The number of bytes to skip from the start of the file in which to begin writing the data.</param>
		/// <param name="completion">The object tracking the transfer.</param>
        /// <returns>The number of bytes transferred, exluding any line termination characters sent in <see cref="Ftp"/>'s internal <see cref="FileTransferType.Text"/> mode.</returns>
        internal Int64 GetFileToLocal(String remotePath,
            String localPath, Int64 remoteOffset, Int64 localOffset,
			CommandCompletion completion)
		{
			bool useNewMode;
			// When the completion holds locking, ownership moves here: the completion is marked
			// non-locking so TransferData does not take or release the lock. The finally block
			// restores both.
			if (useNewMode = completion.IsLocking)
			{
				completion.SetLocking(false);
				EnterOperation();
			}
			FileStream outputStream = null;

			try
			{
				try
				{
					EnsureConnected();

					// A positive local offset opens the existing file without truncating it and
					// moves to the offset. Zero or less creates or truncates the file.
					if (localOffset > 0)
					{
						outputStream = LocalFileHelper.CreateCheckedFileStream(localPath,
							FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read, CreateException);

						outputStream.Seek(localOffset, SeekOrigin.Current);
					}
					else
						outputStream = LocalFileHelper.CreateCheckedFileStream(localPath,
							FileMode.Create, FileAccess.Write, FileShare.Read, CreateException);
				}
				catch (Exception e)
				{
					HandleError(e);
					throw;
				}

				long num = DownloadStreamCore("RETR " + remotePath, false,
					outputStream, remoteOffset, remotePath, completion);

				// The stream is closed before the timestamp is set, because a later write or close
				// would change the last-write time. Setting it to null stops the finally block
				// closing it again.
				outputStream.Close();
				outputStream = null;

				if ((activeSettings.RestoreDateTime & FileItemDateTimeType.LastWriteTime) != 0)
				{
					// Use the last modified time from the file listing to prevent extra calls.
					System.DateTime lastWriteTime;
					// A time already known from a listing is used when present, to avoid an extra
					// round trip. Otherwise the time is asked from the server, which needs the
					// connection still in place.
					if (completion.Item != null && completion.Item.LastWriteTime.HasValue)
						lastWriteTime = completion.Item.LastWriteTime.Value;
					else
						lastWriteTime = GetFileDateTimeCore(remotePath, true);

					try
					{
						LocalFileItem  fileInfo = new LocalFileItem(localPath);
						fileInfo.SetLastWriteTime(lastWriteTime);
					}
					catch (Exception e)
					{
						HandleError(e);
						throw;
					}
				}

				return num;
			}
			finally
			{
				if (outputStream != null)
					outputStream.Close();

				// Only a call that took the lock releases it, and it gives locking back to the
				// completion for the caller's next use.
				if (useNewMode)
				{
					completion.SetLocking(true);
					LeaveOperation();
				}
			}
		}
		#endregion Get files/items methods

        #region Upload files methods
        /// <inheritdoc cref="PutFiles(String, String, FtpMultiFileTransferOptions)" />
		/// <param name="remoteDirectoryPath">The path of the directory on the remote host in which to store the files.</param>
		/// <param name="transferOptions">The transfer behavior options.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
        [Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false)]
		public void PutFiles(String localPath, String remoteDirectoryPath, FtpMultiFileTransferOptions transferOptions)
		{
			WriteLog(LogLevel.Trace, "Batch", "Calling " +
				"PutFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}').", new Object[]{
				localPath, remoteDirectoryPath, transferOptions});

			UploadFilesCore(localPath, remoteDirectoryPath, GetSearchMode(transferOptions),
				FileCopyType.Copy, Settings.MultiFileMoveMode, GetLinkFollowMode(transferOptions), OverwriteMode.Overwrite, true);
		}
        /// <inheritdoc cref="PutFiles(String, String, FtpMultiFileTransferOptions)" />
        /// <param name="remoteDirectoryPath">The path of the directory on the remote host in which to store the files.</param>
        /// <param name="transferOptions">The transfer behavior options.</param>
        /// <param name="existingFileMode">Determines what action to take when a file being transferred already exists at the destination.</param>
        /// <overloads>
        ///		Copies one or more files from the local file system to the remote FTP server.
        /// </overloads>
        /// <example>
        ///		<code>
        ///			// Uploads the entire application directory to a remote directory using the default transfer options.
        ///			Ftp.PutFiles("C:\Application", "/qa/app", FtpTransferOptions.Default);
        ///		</code>
        ///		<code><![CDATA[
        ///			' Uploads the entire application directory to a remote directory using the default transfer options.
        ///			Ftp.PutFiles("C:\Application", "/qa/app", FtpTransferOptions.Default)
        ///		]]></code>
        /// </example>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        [Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false)]
        [MethodStyle(OldStyleOnly=true)]
		public void PutFiles(String localPath, String remoteDirectoryPath, FtpMultiFileTransferOptions transferOptions, FtpActionOnExistingFiles existingFileMode)
		{
			WriteLog(LogLevel.Trace, "Batch", "Calling " +
				"PutFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}', " +
				"FtpActionOnExistingFiles = '{3}').", new Object[]{localPath,
				remoteDirectoryPath, transferOptions, existingFileMode});

			PutFilesCore(localPath, remoteDirectoryPath, transferOptions, existingFileMode);
		}
        /// <inheritdoc cref="PutFiles(String, String, FtpMultiFileTransferOptions, FtpActionOnExistingFiles)" />
        private void PutFilesCore(String localPath, String remoteDirectoryPath,
            FtpMultiFileTransferOptions transferOptions, FtpActionOnExistingFiles existingFileMode)
        {
            // The obsolete enum is cast directly to OverwriteMode, so the two enums must keep
            // matching numeric values.
            UploadFilesCore(localPath, remoteDirectoryPath,
                 GetSearchMode(transferOptions), FileCopyType.Copy, Settings.MultiFileMoveMode,
                 GetLinkFollowMode(transferOptions), (OverwriteMode)existingFileMode, true);
        }
        /// <summary>
        ///		Uploads a local file to the FTP server and saves it to an existing remote directory.
        /// </summary>
        /// <param name="localPath">The path to a local file to upload.</param>
        /// <param name="remoteDirectoryPath">The path to an existing directory on the remote FTP server to which the local file will be uploaded.</param>
        /// <remarks>
        ///		Uses the default transfer method and destination file write mode.
        /// </remarks>
        public void Upload(String localPath, String remoteDirectoryPath)
		{
			Upload(localPath, remoteDirectoryPath, SearchMode.Single, FileCopyType.Copy, OverwriteMode.Overwrite);
		}
        /// <summary>
        ///		Recursively transfers a single file, or the structure and content of a directory, to a destination directory on an FTP server.
        /// </summary>
        /// <param name="localPath">The local file system directory that contains the content to transfer.</param>
        /// <param name="remoteDirectoryPath">The remote parent directory to which files will be uploaded.</param>
        /// <param name="traversalMode">Determines what hierarchical levels of the source directory and its subdirectories will be traversed.</param>
        public void Upload(String localPath, String remoteDirectoryPath,
			SearchMode traversalMode)
		{
			Upload(localPath, remoteDirectoryPath, traversalMode, FileCopyType.Copy, OverwriteMode.Overwrite);
		}
        /// <summary>
        ///		Recursively transfers a single file, or the structure and content of a directory, to a destination directory on an FTP server.
        /// </summary>
        /// <param name="localPath">The local file system directory that contains the content to transfer.</param>
        /// <param name="remoteDirectoryPath">The remote parent directory to which files will be uploaded.</param>
        /// <param name="traversalMode">Determines what hierarchical levels of the source directory and its subdirectories will be traversed.</param>
        /// <param name="transferMethod">Determines whether the file content and attributes, or just the file content will be transferred.</param>
        /// <param name="existingFileMode">Determines what action to take when a file being transferred already exists at the destination.</param>
        /// <overloads>Transfers the source file or directory and its contents to a destination directory.</overloads>
        [MethodStyle]
        public void Upload(String localPath, String remoteDirectoryPath,
			SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			WriteLog(LogLevel.Trace, "Batch", "Calling " +
				"Upload(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', " +
				"ActionOnExistingFiles = '{4}').", new Object[] {localPath,
				remoteDirectoryPath, traversalMode, transferMethod, existingFileMode});

			UploadFilesCore(localPath, remoteDirectoryPath, traversalMode, transferMethod,
				Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode, false);
		}
        /// <overloads>
        ///		Copies one or more <see cref="TransferFile" qualify="true"/> objects from the local file system to the FTP server.
        /// </overloads>
        /// <example>
        ///		<code>
        ///			// Transfers all text files from the local logs directory to a remote directory usinjg the default transfer options.
        ///			Ftp.Upload(new TransferFileList("C:\Application\Logs", "**\*.txt"), "root/logs");
        ///		</code>
        ///		<code><![CDATA[
        ///			' Transfers all text files from the local logs directory to a remote directory usinjg the default transfer options.
        ///			Ftp.Upload(New TransferFileList("C:\Application\Logs", "**\*.txt"), "root/logs")
        ///		]]></code>
        /// </example>
        public void Upload(TransferFileList set, String remoteDirectoryPath)
		{
			Upload(set, remoteDirectoryPath, FileCopyType.Copy, OverwriteMode.Overwrite);
		}
        /// <summary>
        ///		Recursively transfers the source file set to a destination directory on an FTP server.
        /// </summary>
        /// <param name="set">A <see cref="TransferFileList" qualify="true"/> object representing the set of files to transfer.</param>
        /// <param name="remoteDirectoryPath">The remote parent directory to which files will be uploaded.</param>
        /// <param name="transferMethod">Determines whether the file content and attributes, or just the file content will be transferred.</param>
        /// <param name="existingFileMode">Determines what action to take when a file being transferred already exists at the destination.</param>
        [MethodStyle]
        public void Upload(TransferFileList set, String remoteDirectoryPath,
			FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			if (set == null)
				throw new ArgumentNullException("set", "Set cannot be null.");

			ValidateRemoteDirectoryPath(remoteDirectoryPath);
			EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			EnumValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", true);

			WriteLog(LogLevel.Trace, "Batch", "Calling " +
				"Upload(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', " +
				"ActionOnExistingFiles = '{3}').", new Object[]{set.BasePath,
				remoteDirectoryPath, transferMethod, existingFileMode});

			UploadSetCore(new RemotePathFileSet(set), remoteDirectoryPath, transferMethod,
				Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
		}
        /// <summary>
        ///		Recursively transfers a single file, or the structure and content of a directory, to a destination directory on an FTP server.
        /// </summary>
        /// <param name="localPath">The local file system directory that contains the content to transfer.</param>
        /// <param name="remoteDirectoryPath">The remote parent directory to which files will be uploaded.</param>
        /// <param name="traversalMode">Determines what hierarchical levels of the source directory and its subdirectories will be traversed.</param>
        /// <param name="transferMethod">Determines whether the file content and attributes, or just the file content will be transferred.</param>
        /// <param name="moveMode">Determines what types of files are to be moved.</param>
        /// <param name="linkProcessingMode">Determines how to treat file system links.</param>
        /// <param name="actionOnExistingFiles">Determines what action to take when a file being transferred already exists at the destination.</param>
        /// <param name="reportNonExist">If <b>true</b>, throw an exception that source file does not exist.</param>
        [MethodStyle]
        private void UploadFilesCore(String localPath, String remoteDirectoryPath,
            SearchMode traversalMode, FileCopyType transferMethod, FileModeMode moveMode, LinkFollowMode linkProcessingMode,
            OverwriteMode actionOnExistingFiles, bool reportNonExist)
		{
			ValidateLocalPath(localPath);
			ValidateRemoteDirectoryPath(remoteDirectoryPath);
			EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");
			EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			EnumValidator.ValidateOverwriteMode(actionOnExistingFiles, "existingFileMode", true);
			// The combined source check runs only after each argument passes its own check, so it
			// sees a valid path and mode.
			PathValidator.ValidatePath(localPath, traversalMode, "localPath");

			UploadSetCore(new RemotePathFileSet(localPath, traversalMode, FileTransferType.Upload,
				reportNonExist), remoteDirectoryPath, transferMethod, moveMode,
				linkProcessingMode, actionOnExistingFiles);
		}
        /// <summary>
        ///		Recursively transfers the source file set to a destination directory on an FTP server.
        /// </summary>
        /// <param name="selector">A <see cref="FileSelector" qualify="true"/> object representing the set of files to transfer.</param>
        /// <param name="remoteDirectoryPath">The remote parent directory to which files will be uploaded.</param>
        /// <param name="transferMethod">Determines whether the file content and attributes, or just the file content will be transferred.</param>
        /// <param name="moveMode">Determines what types of files are to be moved.</param>
        /// <param name="linkProcessingMode">Determines how to treat file system links.</param>
        /// <param name="actionOnExistingFiles">Determines what action to take when a file being transferred already exists at the destination.</param>
        private void UploadSetCore(FileSelector selector,
            String remoteDirectoryPath, FileCopyType transferMethod,
            FileModeMode moveMode, LinkFollowMode linkProcessingMode,
            OverwriteMode actionOnExistingFiles)
		{
			// Synchronize with other commands
			EnterOperation();

			try
			{
				EnsureConnected();

				FtpFileTransferAdapter batchPoll = new FtpFileTransferAdapter(this,
					asyncOperation == null ? null : ((IAsyncResult)asyncOperation).AsyncState);

				batchPoll.TransferItems(FileTransferType.Upload, selector, remoteDirectoryPath,
					transferMethod, Settings.MultiFileMoveMode,
					linkProcessingMode, actionOnExistingFiles);
			}
			catch (Exception e)
			{
				HandleError(e);
				throw;
			}
			finally
			{
				LeaveOperation();
			}
		}
		#endregion Upload files methods

        #region Download files methods

        /// <inheritdoc cref="GetFiles(String, String, FtpMultiFileTransferOptions)" />
		/// <param name="remotePath">The path on the remote host of the file or directory to retrieve.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
        [Obsolete("GetFiles method is obsolete. Please use Download method instead.", false)]
		public void GetFiles(String remotePath, String localDirectoryPath, FtpMultiFileTransferOptions transferOptions)
		{
			WriteLog(LogLevel.Trace, "Batch", "Calling " +
				"GetFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}').", new Object[]{
				remotePath, localDirectoryPath, transferOptions});

			// The obsolete download path always passes FileModeMode.None, so it never moves files,
			// whatever the settings say.
			DownloadFilesCore(remotePath, localDirectoryPath, GetSearchMode(transferOptions),
				FileCopyType.Copy, FileModeMode.None, GetLinkFollowMode(transferOptions), OverwriteMode.Overwrite, true);
		}
        /// <inheritdoc cref="GetFiles(String, String, FtpMultiFileTransferOptions)" />
        /// <param name="remotePath">The path on the remote host of the file or directory to retrieve.</param>
        /// <param name="transferOptions">The transfer behavior options.</param>
        /// <param name="existingFileMode">Determines what action to take when a file being transferred already exists at the destination.</param>
        /// <overloads>
        ///		Copies one or more file from the remote server to the local file system.
        /// </overloads>
        /// <example>
        ///		<code>
        ///			// Copies the directory the user specified to the local file system using the default options.
        ///			Ftp.GetFiles("/" + string.Format("cgi-bin/{0}-downloads", Ftp.UserName),
        ///				"C:/temp/downloaded", FtpTransferOptions.Default);
        ///		</code>
        ///		<code><![CDATA[
        ///			' Copies the directory the user specified to the local file system using the default options.
        ///			Ftp.GetFiles("/" + String.Format("cgi-bin/{0}-downloads", Ftp.UserName), _
        ///				"C:/temp/downloaded", FtpTransferOptions.Default)
        ///		]]></code>
        /// </example>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        [Obsolete("GetFiles method is obsolete. Please use Download method instead.", false)]
        [MethodStyle(OldStyleOnly=true)]
        public void GetFiles(String remotePath, String localDirectoryPath, FtpMultiFileTransferOptions transferOptions, FtpActionOnExistingFiles existingFileMode)
		{
			WriteLog(LogLevel.Trace, "Batch", "Calling " +
				"GetFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}', " +
				"FtpActionOnExistingFiles = '{3}').", new Object[]{remotePath,
				localDirectoryPath, transferOptions, existingFileMode});

			GetFilesCore(remotePath, localDirectoryPath, transferOptions,
				existingFileMode);
		}
        /// <inheritdoc cref="GetFiles(String, String, FtpMultiFileTransferOptions, FtpActionOnExistingFiles)" />
        private void GetFilesCore(String remotePath, String localDirectoryPath,
            FtpMultiFileTransferOptions transferOptions,
            FtpActionOnExistingFiles existingFileMode)
        {
            DownloadFilesCore(remotePath, localDirectoryPath,
                 GetSearchMode(transferOptions), FileCopyType.Copy, FileModeMode.None,
                 GetLinkFollowMode(transferOptions), (OverwriteMode)existingFileMode, true);
        }
        /// <summary>
        ///		Downloads one or more files from the remote FTP server to the local file system.
        /// </summary>
        /// <param name="remotePath">The path to a remote file or directory to download.</param>
        /// <param name="localDirectoryPath">The file system path of the local directory in which to create the downloaded directory structure and file(s).</param>
        /// <remarks>
        ///		Uses the default transfer method and destination file write mode.
        /// </remarks>
        public void Download(String remotePath, String localDirectoryPath)
		{
			Download(remotePath, localDirectoryPath, SearchMode.Single, FileCopyType.Copy, OverwriteMode.Overwrite);
		}
        /// <summary>
        ///		Recursively downloads the structure and content of a directory and its subdirectories from an FTP server to a destination directory in the local file system.
        /// </summary>
        /// <param name="remotePath">The remote source directory to retrieve recursively.</param>
        /// <param name="localDirectoryPath">The file system path of the local directory in which to create the downloaded directory structure and file(s).</param>
        /// <param name="traversalMode">Determines what hierarchical levels of the remote source directory and its subdirectories will be traversed.</param>
        public void Download(String remotePath, String localDirectoryPath,
			SearchMode traversalMode)
		{
			Download(remotePath, localDirectoryPath, traversalMode, FileCopyType.Copy, OverwriteMode.Overwrite);
		}
        /// <summary>
        ///		Recursively downloads the structure and content of a directory and its subdirectories from an FTP server to a destination directory in the local file system.
        /// </summary>
        /// <param name="remotePath">The remote source directory to retrieve recursively.</param>
        /// <param name="localDirectoryPath">The file system path of the local directory in which to create the downloaded directory structure and file(s).</param>
        /// <param name="traversalMode">Determines what hierarchical levels of the remote source directory and its subdirectories will be traversed.</param>
        /// <param name="transferMethod">Determines whether the file content and attributes, or just the file content will be transferred.</param>
        /// <param name="existingFileMode">Determines what action to take when a file being transferred already exists at the destination.</param>
        /// <overloads>
        ///		Recursively downloads the structure and content of a directory and its subdirectories from an FTP server to a destination directory in the local file system.
        /// </overloads>
        [MethodStyle]
        public void Download(String remotePath, String localDirectoryPath,
            SearchMode traversalMode,
            FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			WriteLog(LogLevel.Trace, "Batch", "Calling " +
				"Download(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', " +
				"ActionOnExistingFiles = '{4}').", new Object[] {remotePath,
				localDirectoryPath, traversalMode, transferMethod, existingFileMode});

			DownloadFilesCore(remotePath, localDirectoryPath, traversalMode, transferMethod,
				Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode, false);
		}
        /// <overloads>
        ///		Downloads one or more file sets from the remote FTP server to the local file system.
        /// </overloads>
        /// <example>
        ///		<code>
        ///			// Transfers all text files from the logs directory to the local path using the default transfer options.
        ///			Ftp.Download(new TransferFileList("/logs", "**/*.txt"), "C:/temp/logs");
        ///		</code>
        ///		<code><![CDATA[
        ///			' Transfers all text files from the logs directory to the local path using the default transfer options.
        ///			Ftp.Download(New TransferFileList("/logs", "**/*.txt"), "C:/temp/logs")
        ///		]]></code>
        /// </example>
        public void Download(TransferFileList set, String localDirectoryPath)
		{
			Download(set, localDirectoryPath, FileCopyType.Copy, OverwriteMode.Overwrite);
		}
        /// <summary>
        ///		Recursively downloads a source file set from an FTP server to a destination directory in the local file system.
        /// </summary>
        /// <param name="set">The files to transfer.</param>
        /// <param name="localDirectoryPath">The file system path of the local directory in which to create the downloaded directory structure and file(s).</param>
        /// <param name="transferMethod">Determines whether the file content and attributes, or just the file content will be transferred.</param>
        /// <param name="existingFileMode">Determines what action to take when a file being transferred already exists at the destination.</param>
        [MethodStyle]
        public void Download(TransferFileList set, String localDirectoryPath,
            FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			if (set == null)
				throw new ArgumentNullException("set", "Set cannot be null.");

			ValidateLocalDirectoryPath(localDirectoryPath);
			EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			EnumValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", true);

			WriteLog(LogLevel.Trace, "Batch", "Calling " +
				"Download(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', " +
				"ActionOnExistingFiles = '{3}').", new Object[]{set.BasePath,
				localDirectoryPath, transferMethod, existingFileMode});

			DownloadSetCore(new RemotePathFileSet(set), localDirectoryPath, transferMethod,
				Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
		}
        /// <summary>
        ///		Recursively downloads the structure and content of a directory and its subdirectories from an FTP server to a destination directory in the local file system.
        /// </summary>
        /// <param name="remotePath">The remote source directory to retrieve recursively.</param>
        /// <param name="localDirectoryPath">The file system path of the local directory in which to create the downloaded directory structure and file(s).</param>
        /// <param name="traversalMode">Determines what hierarchical levels of the remote source directory and its subdirectories will be traversed.</param>
        /// <param name="transferMethod">Determines whether the file content and attributes, or just the file content will be transferred.</param>
        /// <param name="moveMode">Determines what types of files are to be moved.</param>
        /// <param name="linkProcessingMode">Determines how to treat file system links.</param>
        /// <param name="actionOnExistingFiles">Determines what action to take when a file being transferred already exists at the destination.</param>
        /// <param name="reportNonExist">If <b>true</b>, throw an exception that source file does not exist.</param>
        [MethodStyle]
        private void DownloadFilesCore(String remotePath, String localDirectoryPath,
            SearchMode traversalMode, FileCopyType transferMethod, FileModeMode moveMode,
            LinkFollowMode linkProcessingMode, OverwriteMode actionOnExistingFiles, bool reportNonExist)
		{
			ValidateRemotePath(remotePath);
			ValidateLocalDirectoryPath(localDirectoryPath);
			EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");
			EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			EnumValidator.ValidateOverwriteMode(actionOnExistingFiles, "existingFileMode", true);
			// The remote source is checked against the server's path style, which needs that style
			// to be available before any lock is taken.
			PathValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");

			DownloadSetCore(new RemotePathFileSet(remotePath, traversalMode, FileTransferType.Download,
				reportNonExist), localDirectoryPath, transferMethod, moveMode, linkProcessingMode,
				actionOnExistingFiles);
		}
        /// <summary>
        ///		Recursively downloads a source file set from an FTP server to a destination directory in the local file system.
        /// </summary>
        /// <param name="selector">The files to transfer.</param>
        /// <param name="localDirectoryPath">The file system path of the local directory in which to create the downloaded directory structure and file(s).</param>
        /// <param name="transferMethod">Determines whether the file content and attributes, or just the file content will be transferred.</param>
        /// <param name="moveMode">Determines what types of files are to be moved.</param>
        /// <param name="linkProcessingMode">Determines how to treat file system links.</param>
        /// <param name="actionOnExistingFiles">Determines what action to take when a file being transferred already exists at the destination.</param>
        private void DownloadSetCore(FileSelector selector,
            String localDirectoryPath, FileCopyType transferMethod,
            FileModeMode moveMode, LinkFollowMode linkProcessingMode,
            OverwriteMode actionOnExistingFiles)
		{
			// Synchronize with other commands
			EnterOperation();

			try
			{
				EnsureConnected();

				FtpFileTransferAdapter batchPoll = new FtpFileTransferAdapter(this,
					asyncOperation == null ? null : ((IAsyncResult)asyncOperation).AsyncState);

				// The transfer runs entirely under this one lock. Its commands must not lock
				// again.
				batchPoll.TransferItems(FileTransferType.Download, selector, localDirectoryPath,
					transferMethod, moveMode, linkProcessingMode,
					actionOnExistingFiles);
			}
			catch (Exception e)
			{
				HandleError(e);
				throw;
			}
			finally
			{
				LeaveOperation();
			}
		}
		#endregion Download files methods

        #region CreateDirectory methods
        /// <summary>
        ///		Creates a remote directory.
        /// </summary>
        /// <param name="remotePath">The remote path of the directory to create.</param>
        /// <returns>The new <see cref="IDataSession.CurrentDirectory" qualify="true"/>.</returns>
        [MethodStyle]
        public String CreateDirectory(String remotePath)
        {
            ValidateRemotePath(remotePath);

            return CreateDirectoryCore(remotePath);
        }
        /// <summary>
        ///		Creates a remote directory.
        /// </summary>
        /// <param name="remotePath">The remote path of the directory to create.</param>
        /// <returns>The new <see cref="IDataSession.CurrentDirectory" qualify="true"/>.</returns>
        private String CreateDirectoryCore(String remotePath)
        {
            EnterOperation();
            try
            {
                EnsureConnected();

                // MakeDirectory runs under the lock, after the connection check, and its return
                // value is passed on to the caller unchanged.
                return MakeDirectory(remotePath);
            }
            catch (Exception e)
            {
                HandleError(e);
                throw;
            }
            finally
            {
                LeaveOperation();
            }
        }
		#endregion CreateDirectory methods

        #region Login
        /// <summary>
        ///		Authenticates the specified user or credentials on the FTP host.
        /// </summary>
        /// <param name="userName">The user to log in as.</param>
        /// <param name="password">The password of the user to log in as.</param>
        /// <param name="account">The account to send with the ACCT command if the server requires it.</param>
        /// <returns>The response from the FTP host.</returns>
        [MethodStyle]
        public String Login(String userName, String password,
            String account)
        {
            return LoginCore(userName, password, account);
        }
        #endregion Login
        #endregion Member fields and methods
	}
}
