/*
 * Opens, drives and closes the data connection of an FTP transfer alongside the command/reply
 * exchange, and validates host and port before a connection is made. GetDownloadStream and
 * GetUploadStream lock the control side, build a buffered channel in ___ddPP and call
 * OpenDataTransferChannel, which sets protection, type and mode, negotiates a passive or active
 * connection, sends REST and the transfer command, then runs TLS. The returned stream is used
 * while the lock stays held. ReceiveDownloadStreamTransferResult or AbortDownload then reads the
 * final replies, and both end by clearing ___ddPP, ___ddS8C and the last transfer state, unlocking
 * when asked.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AlsaVia.IO;

namespace AlsaVia.Net
{
    /// <summary>
    /// Implements the FTP protocol.
    /// </summary>
    public partial class Ftp : ClientConnector, IFileTransferClient
    {
        #region Private Methods

        /// <summary>
        /// Asks the server for a passive endpoint and returns where the data connection should go.
        /// When the local endpoint is not IPv4, EPSV is sent instead of PASV, and the reply is
        /// parsed by FtpProtocolMethods.GetAddressFromPassiveResponse according to which command
        /// was used.
        /// </summary>
        private IPEndPoint GetPassivePort() {
            string sPasvCommand = "PASV";
            IPEndPoint local = ___ddB8C.LocalEndPoint as IPEndPoint;
            if (local != null && local.Address.AddressFamily != AddressFamily.InterNetwork) {
                sPasvCommand = "EPSV";
            }
            SendCommand(sPasvCommand);
            FtpResponse response = ReceiveResponse(FtpSubgroup.Information);

            // For MsSAPI servers a second reply can follow the passive reply; it is read here so
            // it is not taken as the reply to the transfer command later.
            if (___ddN9C == FtpServerType.MsSAPI &&
                ___ddB8C.DataAvailable(500000)) {
                ___ddP5 = FtpState.Reading;
                ReceiveResponse(FtpSubgroup.Information);
            }

            IPEndPoint ep = FtpProtocolMethods.GetAddressFromPassiveResponse(
                                local, sPasvCommand, response.Raw);

            // The reply address is kept as sent when the local endpoint is unknown or not IPv4, or
            // when a proxy is configured.
            if (local == null || local.AddressFamily != AddressFamily.InterNetwork ||
                ___ddG9C.ProxyType != FtpProxyType.None) {
                return ep;
            }

            // Substitution of the local address happens when IgnorePassiveModeAddress is set, or,
            // with the workaround enabled, when IsPrivateAddress is false for the local address
            // and true for the reply address.
            bool @return = ___ddD8C.IgnorePassiveModeAddress;
            if (!@return && !___ddD8C.DisableInvalidPassiveModeAddressWorkaround) {
                @return = !IsPrivateAddress(local.Address) && IsPrivateAddress(ep.Address);
            }

            if (@return) {
                if (!local.Address.Equals(ep.Address)) {
                    WriteLog(
                        LogLevel.Info,
                        "Info",
                        "Using server address {0} instead of received address {1}.",
                        local.Address,
                        ep.Address);
                }

                // Only the address is replaced; the port from the reply is kept, so a public local
                // address plus a private reply address with port 50000 yields the local address
                // with port 50000.
                return new IPEndPoint(local.Address, ep.Port);
            }

            return ep;
        }

        /// <summary>
        /// Switches data protection with PBSZ 0 and then PROT P or PROT C, and does nothing when
        /// the requested level already equals the cached level in ___ddV9C.
        /// </summary>
        private void SetupDataProtectionLevel(bool secure) {
            FtpSecurityMode newSec = secure
                                         ? FtpSecurityMode.Protected
                                         : FtpSecurityMode.Clear;
            if (newSec != ___ddV9C) {
                SendCommand("PBSZ 0");
                FtpResponse result = ReceiveResponse(FtpSubgroup.Nothing);
                // A non-group-2 reply to PBSZ is tolerated when ___ddW9C is set or the security is
                // Implicit; otherwise it aborts before PROT is sent.
                if (!___ddW9C &&
                    ___ddY9C != FtpSecurity.Implicit &&
                    result.Group != 2) {
                    throw new FtpException(result);
                }

                if (secure) {
                    SendCommand("PROT P");
                }
                else {
                    SendCommand("PROT C");
                }

                result = ReceiveResponse(FtpSubgroup.Nothing);
                if (___ddY9C != FtpSecurity.Implicit && result.Group != 2) {
                    throw new FtpException(result);
                }

                // The cached level is updated only after both commands succeed, so a failed
                // attempt is retried on the next transfer.
                ___ddV9C = newSec;
            }
        }

        /// <summary>
        /// Sends a REST position before a transfer command when one is needed and records it in
        /// ___ddBAD.
        /// </summary>
        private void SetupRestSkipPointIfNeeded(string theCommand, long restPos) {
            // APPE uploads append at the end of the file, so no REST is ever sent for them.
            if (theCommand.StartsWith(
                "APPE",
                StringComparison.Ordinal)) {
                return;
            }

            if (restPos < 0) {
                restPos = 0;
            }

            // Only a repeated zero position is skipped; a nonzero position is sent again even when
            // it equals the recorded one, and a negative position is first clamped to 0.
            if (___ddBAD == restPos) {
                if (restPos == 0) {
                    return;
                }
            }

            SendCommand("REST " + restPos);
            ReceiveResponse(FtpSubgroup.PendingData);
            ___ddBAD = restPos;
        }

        /// <summary>
        /// Sends ABOR as an urgent command; the flag passed to SendNextUrgentByteAfterRead is true
        /// only when signals are allowed, a proxy is in use and the server type is not FileZilla.
        /// </summary>
        private void SendAbort() {
            bool _settings = true;

            if (___ddD8C.DoNotSendSignals) {
                _settings = false;
            }
            else if (___ddG9C.ProxyType == FtpProxyType.None) {
                _settings = false;
            }
            else if (___ddN9C == FtpServerType.FileZilla) {
                _settings = false;
            }

            ___ddB8C.SendNextUrgentByteAfterRead(_settings);
            SendUrgentCommand("ABOR");
        }

        /// <summary>
        /// Prepares and opens the data channel for one transfer command, leaving the channel with
        /// the server's first reply to that command. On any failure the channel is marked Failed,
        /// the last transfer state is cleared and the exception is rethrown unchanged.
        /// </summary>
        private void OpenDataTransferChannel(
           string theCommand,
           bool asciiMode,
           DataConnection channel,
           FileTransferEventArgs transferEventArgs,
           long restPos,
           FtpTransferState transferState) {
            WriteLog(LogLevel.Debug, "Info", "Starting data transfer.");
            // Protection is set before CheckConnectionState so the PBSZ/PROT exchange comes before
            // any transfer command.
            if (___ddU9C) {
                SetupDataProtectionLevel(___ddR8C);
            }

            CheckConnectionState(false);
            if (___ddV9C == FtpSecurityMode.Protected) {
                channel.SetTlsDebug(___ddC8C, ___ddA8C);
            }

            FtpTransferType transferType;
            // ASCII mode forces the ASCII type for this transfer; otherwise ___ddY7C is used. TYPE
            // and MODE commands are sent only when the wanted value differs from the current one.
            if (asciiMode) {
                transferType = FtpTransferType.Ascii;
            }
            else {
                transferType = ___ddY7C;
            }

            if ((int) transferType != ___ddE9C) {
                SetTransferType(transferType);
            }

            if (___ddZ7C != ___ddF9C) {
                SetTransferMode(___ddZ7C);
            }

            // Initialize reports whether the channel is already open; in that case no new
            // connection is negotiated and only REST and the command are sent.
            bool alreadyOpen = channel.Initialize(___ddF9C, ___ddG8C, ___ddV9C);
            try {
                FtpResponse response;
                if (alreadyOpen) {
                    SetupRestSkipPointIfNeeded(theCommand, restPos);
                    SetLastTransferState(
                        transferState,
                        transferEventArgs.BytesTotal,
                        transferEventArgs.RemotePath,
                        transferEventArgs.LocalPath);
                    SendCommand(theCommand);
                    response = ReceiveResponse(FtpSubgroup.Nothing);
                    if (response.Group != 1 && response.Group != 2) {
                        throw new FtpException(response);
                    }
                }
                else {
                    // When the server type is DataTlsFirst, TLS runs on the data connection before
                    // the command is sent, which needs the socket already connected, so
                    // ConnectPassiveLater is ignored in that case.
                    bool tlsFirst = ___ddN9C == FtpServerType.DataTlsFirst;
                    bool connectLater = ___ddD8C.ConnectPassiveLater && !tlsFirst;
                    if (___ddK8C || ___ddG9C.ForcesPassive) {
                        // PRET is sent only when the Pret flag is set in both ___ddD9C and
                        // ___ddJ8C.
                        if ((___ddD9C & ___ddJ8C & FtpExtensions.Pret) != 0) {
                            SendPretCommand(theCommand);
                        }

                        IPEndPoint passiveEndPoint = GetPassivePort();
                        // REST goes after the passive endpoint is obtained and before the transfer
                        // command, because the REST position applies to the command that follows
                        // it.
                        SetupRestSkipPointIfNeeded(theCommand, restPos);
                        if (!connectLater) {
                            channel.ConnectTo(passiveEndPoint);
                        }

                        SetLastTransferState(
                            transferState,
                            transferEventArgs.BytesTotal,
                            transferEventArgs.RemotePath,
                            transferEventArgs.LocalPath);
                        if (___ddV9C == FtpSecurityMode.Protected) {
                            if (tlsFirst) {
                                channel.NegotiateTls(___ddW8A, ___ddX9C, transferState, ___ddD8C.PauseBeforeUploadClose);
                            }
                        }

                        SendCommand(theCommand);
                        // With ConnectPassiveLater the data socket is connected only after the
                        // transfer command has been sent, and before its reply is awaited.
                        if (connectLater) {
                            channel.ConnectTo(passiveEndPoint);
                        }

                        response = ReceiveResponse(FtpSubgroup.Nothing);
                        if (response.Group != 1 && response.Group != 2) {
                            throw new FtpException(response);
                        }
                    }
                    else {
                        // Active mode: the channel listens on the local address of ___ddB8C and
                        // that endpoint is announced with a PORT command before REST and the
                        // transfer command.
                        EndPoint listenEndPoint = channel.Listen(___ddB8C.LocalAddress);
                        SendPortCommand(listenEndPoint);
                        SetupRestSkipPointIfNeeded(theCommand, restPos);
                        SendCommand(theCommand);
                        try {
                            response = ReceiveResponse(FtpSubgroup.Nothing);
                        }
                        catch (FtpException ex) {
                            // A timeout here is rethrown with a message that points to the server
                            // failing to connect back; other FTP errors are wrapped as they are.
                            if (ex.Status == FtpExceptionStatus.Timeout) {
                                throw new FtpException(
                                    "Timeout exceeded while waiting for server response. The server was probably unable to establish the active mode data connection.",
                                    ex,
                                    ex.Status);
                            }

                            throw new FtpException(ex);
                        }

                        if (response.Group != 1 && response.Group != 2) {
                            throw new FtpException(response);
                        }

                        // ResetTimeout starts the wait that CheckTimeout measures while polling
                        // for the incoming connection.
                        ResetTimeout();
                        IAsyncResult acceptResult = channel.BeginAccept();
                        // Polls until the server connects. While only a group 1 reply has been
                        // seen, any further reply is read; a non-group-2 reply ends the wait,
                        // closes the pending accept through EndAccept with true and throws.
                        while (!acceptResult.IsCompleted) {
                            if (response.Group == 1 && ___ddB8C.DataAvailable(1)) {
                                response = ReceiveResponse(FtpSubgroup.Nothing);
                                if (response.Group != 2) {
                                    channel.EndAccept(acceptResult, true);
                                    throw new FtpException(response);
                                }
                            }

                            CheckTimeout();
                            Thread.Sleep(1);
                        }

                        channel.EndAccept(acceptResult, false);
                        SetLastTransferState(
                            transferState,
                            transferEventArgs.BytesTotal,
                            transferEventArgs.RemotePath,
                            transferEventArgs.LocalPath);
                    }

                    if (___ddV9C == FtpSecurityMode.Protected) {
                        // TLS is negotiated here in every case except passive mode with
                        // DataTlsFirst, where it already ran before the command.
                        if (!tlsFirst || !(___ddK8C || ___ddG9C.ForcesPassive)) {
                            try {
                                channel.NegotiateTls(___ddW8A, ___ddX9C, transferState, ___ddD8C.PauseBeforeUploadClose);
                            }
                            catch (TlsException ex) {
                                // When TLS fails, a group 4 or 5 reply arriving within
                                // DataAvailable(1000) is reported instead of the generic
                                // connection-closed error.
                                if (___ddB8C.DataAvailable(1000)) {
                                    response = ReceiveResponse(FtpSubgroup.Nothing);
                                    if (response.Group == 4 || response.Group == 5) {
                                        throw new FtpException(response);
                                    }
                                }

                                throw new FtpException(
                                    "The server has closed the connection.",
                                    ex,
                                    FtpExceptionStatus.ConnectionClosed);
                            }
                        }
                    }
                }

                // ___ddL9C is reset and ___ddM9C takes the current tick count as each transfer
                // starts; ReceiveDownloadStreamTransferResult later drains pending replies when
                // ___ddL9C is above zero.
                ___ddL9C = 0;
                ___ddM9C = Environment.TickCount;
                channel.SetInitialResponse(response);
            }
            catch (Exception ex) {
                WriteLog(LogLevel.Debug, "Info", "Error while starting data transfer: {0}", ex);
                SetLastTransferState(FtpTransferState.None, -1, null, null);
                channel.SetState(DataChannelState.Failed);
                // A plain throw keeps the original exception and its stack trace after the cleanup
                // above.
                throw;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Stops a running download and reads the server's replies until the control exchange is
        /// back in a usable state. Errors carry the stream position; ___ddX8C is true while the
        /// abort runs, and the finally block always clears the transfer fields and unlocks when
        /// unlockControl is set.
        /// </summary>
        internal void AbortDownload(BufferedReadStream channel, long position, bool unlockControl) {
            if (___ddP5 == FtpState.Disposed) {
                return;
            }

            WriteLog(LogLevel.Info, "Info", "Aborting download.");
            try {
                ___ddX8C = true;
                FtpResponse response = null;
                FtpException error = null;
                bool noResponse = false;
                bool transferEnded = false;
                if (!___ddD8C.DoNotSendAbort) {
                    SendAbort();
                    try {
                        ___ddY8C = Environment.TickCount;
                        response = ReceiveResponse(FtpSubgroup.Nothing);
                        // Any reply not in group 4 counts as the end of the transfer, except a 550
                        // from a MicrosoftIis server; for example, a group 2 reply sets
                        // transferEnded, while an IIS 550 leaves it false and a further reply is
                        // awaited.
                        if (response.Group != 4 &&
                            (response.Code != 550 || ___ddN9C != FtpServerType.MicrosoftIis)) {
                            transferEnded = true;
                            SetState(FtpState.Reading);
                        }
                    }
                    catch (FtpException ex) {
                        response = null;
                        error = ex;
                    }

                    // Only a timeout or an aborted operation is accepted as no reply; every other
                    // error is rethrown with the position.
                    if (error != null) {
                        if (error.Status != FtpExceptionStatus.Timeout &&
                            error.Status != FtpExceptionStatus.OperationAborted) {
                            throw new FtpException(error.Message, error, error.Status, position);
                        }

                        noResponse = true;
                    }
                }
                else {
                    // When ABOR is not sent, the transfer is treated as ended without reading a
                    // first reply.
                    transferEnded = true;
                }

                // The channel is marked Aborted before the next reply is read; a timeout or abort
                // while reading leaves response null instead of failing.
                if (noResponse || transferEnded) {
                    channel.SetState(DataChannelState.Aborted);
                    try {
                        ___ddY8C = Environment.TickCount;
                        response = ReceiveResponse(FtpSubgroup.Nothing);
                    }
                    catch (FtpException ex) {
                        if (ex.Status != FtpExceptionStatus.Timeout &&
                            ex.Status != FtpExceptionStatus.OperationAborted) {
                            throw new FtpException(ex.Message, ex, ex.Status, position);
                        }

                        response = null;
                    }

                    // An ended transfer returns here, and the finally block still runs; the
                    // no-reply case continues to read one more informational reply.
                    if (transferEnded) {
                        return;
                    }
                }

                error = null;
                SetState(FtpState.Reading);
                try {
                    ___ddY8C = Environment.TickCount;
                    ReceiveResponse(FtpSubgroup.Information);
                }
                catch (FtpException ex) {
                    error = ex;
                }

                if (error != null) {
                    // Some protocol errors are accepted as a normal abort outcome: a 500 whose
                    // text contains "BOR", a 550 with the lost network name text, and a 426 after
                    // an earlier group 2 reply. Every other code is rethrown.
                    if (error.Status == FtpExceptionStatus.ProtocolError) {
                        switch (error.Response.Code) {
                        case 500:
                            if (error.Response.Description.IndexOf("BOR", StringComparison.Ordinal) >= 0) {
                                return;
                            }
                            break;
                        case 550:
                            if (error.Response.Description.IndexOf("network name is no longer available", StringComparison.Ordinal) >= 0) {
                                return;
                            }
                            break;
                        case 426:
                            if (response != null && response.Group == 2) {
                                return;
                            }
                            break;
                        }

                        throw new FtpException(error.Message, error, error.Status, position);
                    }

                    if (error.Status != FtpExceptionStatus.Timeout &&
                        error.Status != FtpExceptionStatus.OperationAborted) {
                        throw new FtpException(error.Message, error, error.Status, position);
                    }

                    // After a timeout, a buffered reply in ___ddB8C of group 0 or 2 is accepted;
                    // ___ddB8C is then reset and the state set to Ready.
                    if (___ddB8C == null) {
                        throw new FtpException(error.Message, error, error.Status, position);
                    }

                    response = ___ddB8C.ReadBufferedResponse();
                    if (response.Group != 0 && response.Group != 2) {
                        throw new FtpException(error.Message, error, error.Status, position);
                    }

                    ___ddB8C.Reset();
                    SetState(FtpState.Ready);
                }
            }
            finally {
                // The nested finally makes sure UnlockControl still runs if clearing the transfer
                // state throws.
                try {
                    // ___ddPP is kept in Block mode and cleared in every other mode, matching
                    // FinishDataTransfer.
                    if (___ddF9C != FtpTransferMode.Block) {
                        ___ddPP = null;
                    }

                    ___ddS8C = null;
                    ___ddX8C = false;
                    SetLastTransferState(FtpTransferState.None, -1, null, null);
                }
                finally {
                    if (unlockControl) {
                        UnlockControl();
                    }
                }
            }
        }

        /// <summary>
        /// Completes a transfer from the reply received when the data connection finished, turning
        /// failure replies into exceptions and always calling FinishDataTransfer at the end.
        /// </summary>
        internal void ReceiveDownloadStreamTransferResult(

           DataConnection _communicationChannel,
           FtpResponse _replyReceivedOnDataConnection,
           string _command,
           long _restPos,
           string _fileName2,
           bool _includeErrorResponseInException,
           bool _shouldUnlock)
        {
            try {
                // A group 1 reply means the final reply is still due; it is awaited only while the
                // state is Reading, and any other state is taken to mean it was already consumed.
                if (_replyReceivedOnDataConnection.Group == 1) {
                    if (___ddP5 != FtpState.Reading) {
                        WriteLog(
                            LogLevel.Debug,
                            "Info",
                            "Final transfer response already arrived.");
                        return;
                    }

                    WriteLog(
                        LogLevel.Debug,
                        "Info",
                        "Waiting for data transfer ending message.");
                    _replyReceivedOnDataConnection = ReceiveResponse(
                        FtpSubgroup.Nothing,
                        true);
                    WriteLog(
                        LogLevel.Debug,
                        "Info",
                        "Data transfer ended.");
                }

                bool @return = false;
                if (_replyReceivedOnDataConnection.Group != 2) {
                    WriteLog(
                        LogLevel.Debug,
                        "Info",
                        "Transfer ended with error code {0}.",
                        _replyReceivedOnDataConnection.Code);
                    // A 426 after a protected FileZilla upload, sent without keep-alive and not by
                    // APPE, is checked with SIZE; when the size equals _restPos, for example 4096
                    // and 4096, the error is ignored and the transfer counts as successful.
                    if (_replyReceivedOnDataConnection.Code == 426) {
                        if (___ddVU == FtpTransferState.Uploading &&
                            _fileName2 != null) {
                            if (!___ddD8C.KeepAliveDuringTransfer &&
                                !_command.StartsWith(
                                    "APPE ",
                                    StringComparison.Ordinal)) {
                                bool applyWorkaround;
                                if (___ddN9C == FtpServerType.FileZilla
                                    && ___ddV9C == FtpSecurityMode.Protected) {
                                    applyWorkaround = true;
                                    WriteLog(
                                        LogLevel.Debug,
                                        "Info",
                                        "FileZilla upload bug detected, applying workaround.");
                                }
                                else {
                                    applyWorkaround = false;
                                }

                                if (applyWorkaround) {
                                    SendCommand("SIZE " + _fileName2);
                                    FtpResponse _replyReceived = ReceiveResponse(FtpSubgroup.Nothing);
                                    if (_replyReceived.Group == 2) {
                                        long size = FtpProtocolMethods.OnSizeResponse(
                                            _replyReceived.Raw);
                                        if (size == _restPos) {
                                            @return = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (@return == false) {
                        throw new FtpException(_replyReceivedOnDataConnection);
                    }
                }

                // When _includeErrorResponseInException is set, a connection-reset SocketException
                // is thrown even after a successful reply.
                if (_includeErrorResponseInException) {
                    WriteLog(
                        LogLevel.Debug,
                        "Info",
                        "Upload was ended by the server.");
                    throw new SocketException((int) SocketError.ConnectionReset);
                }

                WriteLog(
                    LogLevel.Debug,
                    "Info",
                    "Transfer ended successfully.");
                // With keep-alive during transfer, replies still pending after the transfer are
                // read and discarded so they are not mistaken for replies to later commands.
                if (___ddD8C.KeepAliveDuringTransfer) {
                    if (___ddL9C > 0) {
                        WriteLog(
                            LogLevel.Debug,
                            "Info",
                            "Checking for any outstanding NOOP responses.");
                        while (___ddB8C.DataAvailable(500000)) {
                            ___ddB8C.ReadResponse();
                        }

                        ___ddL9C = 0;
                    }
                }

                // The TLS session of a protected data connection is stored in ___ddX9C, which
                // OpenDataTransferChannel passes to NegotiateTls on the next transfer.
                if (___ddV9C == FtpSecurityMode.Protected) {
                    ___ddX9C = _communicationChannel.SslSession;
                }
            }
            finally {
                FinishDataTransfer(_shouldUnlock);
            }
        }

        /// <summary>
        /// Clears the transfer fields after a transfer and unlocks the control side when asked,
        /// even if the clearing throws.
        /// </summary>
        internal void FinishDataTransfer(bool unlockControl) {
            try {
                if (___ddF9C != FtpTransferMode.Block) {
                    ___ddPP = null;
                }

                ___ddS8C = null;
                SetLastTransferState(FtpTransferState.None, -1, null, null);
            }
            finally {
                if (unlockControl) {
                    UnlockControl();
                }
            }
        }

        #endregion

        #region GetDownloadStream(string remotePath,SeekOrigin origin,long offset)

        /// <summary>
        /// Gets a readable data stream from the specified file, which will start reading
        /// file content at the specified offset.
        /// </summary>
        /// <param name="remotePath">File path.</param>
        /// <param name="origin">Specifies the starting point where the
        /// <paramref name="offset" /> parameter will be interpreted from.</param>
        /// <param name="offset">The offset, in octets, of the starting data position
        /// within the file.</param>
        /// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is
        /// <see langword="null" />.</exception>
        /// <exception cref="ArgumentException"><paramref name="remotePath"/> is empty.
        /// </exception>
        /// <exception cref="ArgumentException"><paramref name="origin" /> is not a valid
        /// <see cref="SeekOrigin" /> value.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="origin" /> is
        /// <see cref="SeekOrigin">SeekOrigin.End</see> and <paramref name="offset" /> is
        /// greater than <i>0</i>.</exception>
        /// <exception cref="FtpException">There was an error with the FTP connection.
        /// </exception>
        /// <exception cref="ObjectDisposedException">The control connection has been
        /// disposed.</exception>
        /// <remarks>
        /// <para>You should not call any other method until this transfer is
        /// finished.</para>
        /// <para>If <paramref name="origin" /> is <see cref="SeekOrigin.End" />, the size
        /// of the file is retrieved first and the RETR command is initiated at a position
        /// relative to the end of the file.</para>
        /// </remarks>
        [Synchronization]
        public Stream GetDownloadStream(string remotePath, SeekOrigin origin, long offset) {
            // Checks the path and the origin/offset pair before anything is locked or sent.
            this.CheckValidRemoteFilePath(remotePath);
            CheckValidSeekOriginOffset(origin, offset);
            return GetDownloadStreamAsync(remotePath, origin, offset);
        }

        /// <summary>
        /// Runs the download setup while the control lock is held; on success the lock stays held
        /// for the life of the stream, and on failure it is released before the exception is passed
        /// on.
        /// </summary>
        private Stream GetDownloadStreamAsync(

           string remotePath,
           SeekOrigin origin,
           long offset) {
            LockControl();
            try {
                // Any transfer still open is completed first, so only one data transfer is active
                // at a time.
                CompleteTransfer();
                // An End origin is turned into an absolute position: with a 1000-byte file, offset
                // -100 gives 900, while -1500 gives -500 and is rejected below.
                if (origin == SeekOrigin.End) {
                    offset = offset + GetFileSize(remotePath);
                }

                if (offset < 0) {
                    throw new FtpException(
                        "Cannot seek before the beginning of the file.",
                        FtpExceptionStatus.OperationFailure);
                }

                string fileName2 = "RETR " + remotePath;

                TransferAction theTransferAction = TransferAction.Download;

                FileTransferEventArgs transferEventArgs = FileTransferEventArgs.CreateTransferEventArgs(
                    theTransferAction,
                    remotePath,
                    null,
                    GetTransferContext());

                // The previous ___ddPP is passed into the new channel, which is then opened with
                // the RETR command and the offset as its REST position.
                ___ddPP = new BufferedReadStream(
                    true,
                    this,
                    ___ddPP,
                    fileName2,
                    offset);
                OpenDataTransferChannel(
                    fileName2,
                    false,
                    ___ddPP,
                    transferEventArgs,
                    offset,
                    FtpTransferState.Downloading);

                // The caller reads through a DataTransferStream with the configured read and write
                // timeouts; in Zlib mode it is wrapped in a DeflateStream constructed with false.
                ___ddS8C = new DataTransferStream(___ddPP) { ReadTimeout = ___ddQ8C, WriteTimeout = ___ddP8C };

                Stream @return = ___ddS8C;
                if (___ddF9C == FtpTransferMode.Zlib) {
                    @return = new DeflateStream(@return, false);
                }

                return @return;
            }
            catch (Exception ex) {
                UnlockControl();
                // CheckAndConvertToFtpException is given the exception before the plain throw
                // rethrows the original one.
                CheckAndConvertToFtpException(ex);
                throw;
            }
        }
        #endregion

        #region GetUploadStream(string remotePath,SeekOrigin origin,long offset)
        /// <summary>
        /// Gets a writable stream to upload data into the specified file, which will
        /// start writing file content from the specified offset.
        /// </summary>
        /// <param name="remotePath">File path.</param>
        /// <param name="origin">Specifies the starting point where the
        /// <paramref name="offset" /> parameter will be interpreted from.</param>
        /// <param name="offset">The offset, in octets, of the starting data position
        /// within the file.</param>
        /// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is
        /// <see langword="null" />.</exception>
        /// <exception cref="ArgumentException"><paramref name="remotePath"/> is empty.
        /// </exception>
        /// <exception cref="ArgumentException"><paramref name="origin" /> is not a valid
        /// <see cref="SeekOrigin" /> value.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="origin" /> is
        /// <see cref="System.IO.SeekOrigin.End" /> and <paramref name="offset" /> is
        /// greater than <i>0</i>.</exception>
        /// <exception cref="FtpException">There was an error with the FTP connection.
        /// </exception>
        /// <exception cref="ObjectDisposedException">The control connection has been
        /// disposed.</exception>
        /// <remarks>
        /// <para>You should not call any other method until this transfer is
        /// finished.</para>
        /// <para>If <paramref name="origin" /> is <see cref="SeekOrigin.End" /> and
        /// <paramref name="offset" /> is <i>0</i>, the file will be opened in append mode
        /// (APPE command). Otherwise, if <paramref name="origin" /> is
        /// <see cref="SeekOrigin.End" />, the size of the file is retrieved first and the
        /// upload is initiated at a position relative to the end of the file.</para>
        /// </remarks>
        [Synchronization]
        public Stream GetUploadStream(string remotePath, SeekOrigin origin, long offset) {
            CheckValidRemoteFilePath(remotePath);
            CheckValidSeekOriginOffset(origin, offset);
            return GetUploadStreamAsync(remotePath, origin, offset);
        }

        /// <summary>
        /// Runs the upload setup under the control lock, leaving the lock held on success and
        /// releasing it on failure.
        /// </summary>
        private Stream GetUploadStreamAsync(

           string remotePath,
           SeekOrigin origin,
           long offset) {
            LockControl();
            try {
                CompleteTransfer();
                // The default command comes from GetUploadCommand; an End origin with offset 0 is
                // sent as APPE, and SetupRestSkipPointIfNeeded sends no REST for it.
                string theCommand = GetUploadCommand()
                          + ' '
                          + remotePath;
                if (origin == SeekOrigin.End && offset == 0) {
                    theCommand = "APPE " + remotePath;
                }
                else if (origin == SeekOrigin.End) {
                    // Any other End origin adds the remote file size, so a 1000-byte file with
                    // offset -200 is written from position 900... from position 800.
                    offset = offset + GetFileSize(remotePath);
                }

                if (offset < 0) {
                    throw new FtpException(
                        "Cannot seek before the beginning of the file.",
                        FtpExceptionStatus.OperationFailure);
                }

                TransferAction theTransferAction = TransferAction.Upload;

                FileTransferEventArgs transferEventArgs = FileTransferEventArgs.CreateTransferEventArgs(
                    theTransferAction,
                    remotePath,
                    null,
                    GetTransferContext());

                // The upload channel also takes remotePath, which
                // ReceiveDownloadStreamTransferResult can use for its SIZE check when a 426
                // arrives.
                ___ddPP = new BufferedWriteStream(
                    true,
                    this,
                    ___ddPP,
                    theCommand,
                    offset,
                    remotePath);
                OpenDataTransferChannel(
                    theCommand,
                    false,
                    ___ddPP,
                    transferEventArgs,
                    offset,
                    FtpTransferState.Uploading);

                ___ddS8C = new DataTransferStream(___ddPP) {
                    ReadTimeout = ___ddQ8C,
                    WriteTimeout = ___ddP8C
                };

                Stream @return = ___ddS8C;
                // In Zlib mode the upload stream is wrapped in a DeflateStream constructed with
                // true, unlike the download path.
                if (___ddF9C == FtpTransferMode.Zlib) {
                    @return = new DeflateStream(@return, true);
                }

                return @return;
            }
            catch (Exception ex) {
                UnlockControl();
                CheckAndConvertToFtpException(ex);
                throw;
            }
        }
        #endregion

        #region Connect()
        /// <summary>
        /// Establishes an unsecure FTP connection using the current settings.
        /// </summary>
        /// <returns>FTP welcome message sent by the server, or an empty string is the
        /// server was silent after establishing the connection.</returns>
        /// <exception cref="InvalidOperationException">A connection has already been
        /// established.
        /// -or-
        /// Two different server ports were specified through the
        /// <see cref="P:ServerPort" /> property and an URL.
        /// </exception>
        /// <exception cref="ArgumentException"><see cref="P:ServerName" /> is empty.
        /// </exception>
        /// <exception cref="FtpException">There was an error with the FTP connection.
        /// </exception>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Synchronization(AllowWhenDisconnected = true)]
        public string Connect() {
            // Connects without security by delegating to Connect(FtpSecurity).
            return Connect(FtpSecurity.Unsecure);
        }

        /// <summary>
        /// Establishes an FTP connection using the current settings.
        /// </summary>
        /// <param name="security">Security scheme to use for the connection.</param>
        /// <returns>FTP welcome message sent by the server, or an empty string is the
        /// server was silent after establishing the connection.</returns>
        /// <exception cref="InvalidOperationException">A connection has already been
        /// established.
        /// -or-
        /// Two different server ports were specified through the
        /// <see cref="P:ServerPort" /> property and an URL.
        /// </exception>
        /// <exception cref="ArgumentException"><see cref="P:ServerName" /> is empty.
        /// </exception>
        /// <exception cref="FtpException">There was an error with the FTP connection.
        /// </exception>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Synchronization(AllowWhenDisconnected = true)]
        public string Connect(FtpSecurity security) {
            // Uses the ServerName and ServerPort properties with no TLS parameters.
            return ConnectEx(ServerName, ServerPort, null, security);
        }
        #endregion

        /// <summary>
        /// Validates and normalizes the host name and port, then hands them to ConnectAsync.
        /// </summary>
        [Synchronization]
        internal string ConnectEx(

           string hostname,
           int port,
           TlsParameters sslParameters,
           FtpSecurity security) {
            // The argument errors name "serverName", matching the ServerName property from which
            // Connect passes the value.
            if (hostname == null) {
                throw new ArgumentNullException(
                    "serverName",
                    "Hostname cannot be null.");
            }

            hostname = hostname.Trim();
            if (hostname.Length == 0) {
                throw new ArgumentException(
                    "Hostname cannot be empty.",
                    "serverName");
            }

            // Port 0 selects DefaultImplicitSslPort for Implicit security and DefaultPort
            // otherwise.
            if (port == 0) {
                if (security != FtpSecurity.Implicit) {
                    port = DefaultPort;
                }
                else {
                    port = DefaultImplicitSslPort;
                }
            }

            if (hostname.StartsWith("ftp://", StringComparison.Ordinal)) {
                Uri u;

                try {
                    u = new Uri(hostname);
                }
                catch {
                    u = null;
                }

                if (u != null) {
                    // A URI port that equals DefaultPort or the given port changes nothing.
                    // Another URI port replaces the given port only when that port is DefaultPort;
                    // for example, port 0 with non-implicit security becomes DefaultPort and a URI
                    // port of 2121 then replaces it, while an explicit different port throws.
                    if (u.Port != DefaultPort && u.Port != port) {
                        if (port != DefaultPort) {
                            throw new InvalidOperationException(
                                "Two different server ports specified.");
                        }

                        port = u.Port;
                    }

                    hostname = u.Host;
                }
            }

            if (!ProxySocket.IsValidHost(hostname)) {
                throw new ArgumentException(
                    "Hostname is invalid.",
                    "serverName");
            }

            // The range check runs after the URI handling, so a port taken from the URI is checked
            // as well.
            if (port < 1 || port > 65535) {

                throw ExceptionHelper.CreateForPropertyValue(
                    "serverPort",
                    port,
                    "Port is out of range of valid values.");
            }

            return ConnectAsync(hostname, port, sslParameters, security);
        }
    }
}
