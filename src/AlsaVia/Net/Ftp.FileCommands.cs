/*
 * Implements single-file and session commands for the FTP client: timestamps, sizes, existence
 * checks, checksums, raw commands, deletes, directory changes, uploads, keep-alive and
 * connection-health probing. Most public methods validate their arguments and then call a Core
 * method. That method wraps the server exchange in EnterOperation and LeaveOperation, calls
 * EnsureConnected first, and on any exception calls HandleError before rethrowing. Core methods
 * with an alreadyLocked or lockSession flag skip that wrapper, so a caller that already holds the
 * operation can reuse them. Optional commands (MFMT, MLST, XCRC/XMD5/XSHA1) are chosen from the
 * supportedExtensions and enabledExtensions masks and from activeSettings, while the explicit
 * IFtpClient members forward to the public methods.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	public partial class Ftp : NetConnection, IDisposable, IFtpSession, IFtpClient
	{
		/// <summary>
		/// Resets per-login state for a new user on the same connection. When redetect is true,
		/// feature, server type, UTF-8 and facts detection run again in that fixed order before the
		/// fields are cleared, so later commands see the new session's capabilities.
		/// </summary>
		private void ResetSession(string userName, bool redetect)
		{
			if (redetect)
			{
				this.DetectFeatures();
				this.DetectServerType();
				this.NegotiateUtf8();
				this.NegotiateFacts();
			}
			// The account and password suffix are cleared so the previous user's values are not
			// reused. Marking the session authenticated is what allows CheckConnectionHealth to
			// send keep-alive NOOPs.
			this.accountName = "";
			this.passwordSuffix = "";
			this.clientAuthenticated = true;
			this.UserName = userName;
		}

		/// <summary>
		/// Hidden from editors and kept for old-style callers only; it just delegates to
		/// SendReinitCommand.
		/// </summary>
		[Obsolete("Reinitialize method is deprecated. Please disconnect and reconnect instead.", false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[MethodStyle(OldStyleOnly = true)]
		public void Reinitialize()
		{
			this.SendReinitCommand();
		}

		/// <summary>
		/// Sends REIN to return the server to its pre-login state. When explicit TLS is active and
		/// the server accepts, the control channel is also taken back to plain text.
		/// </summary>
		private void SendReinitCommand()
		{
			TlsSocket secureSocket = null;
			// Holds the TLS options that were in effect before this call, so the finally block can
			// restore them if REIN fails.
			TlsOptions savedOptions = 0;
			this.EnterOperation();
			try
			{
				this.EnsureConnected();
				SslMode sslMode = this.sslMode;
				// Implicit TLS has no plain-text mode to fall back to, so the command is refused
				// before anything is sent.
				if (sslMode == SslMode.Implicit)
				{
					throw new FtpException("Reinitialize is not supported by this server at this time.", FtpExceptionStatus.OperationFailure);
				}
				if (sslMode == SslMode.Explicit)
				{
					secureSocket = this.controlChannel.SecureSocket;
				}
				if (secureSocket != null)
				{
					// These naming formats are refused while TLS is active. For other servers the
					// current options are saved and StayConnected is added before TLS is stopped
					// below.
					switch (this.namingFormat)
					{
					case FtpNamingFormat.Mainframe:
					case FtpNamingFormat.Vms:
					case FtpNamingFormat.Legacy:
						throw new FtpException("Reinitialize is not supported by this server at this time.", FtpExceptionStatus.OperationFailure);
					default:
						savedOptions = secureSocket.Parameters.Options;
						secureSocket.Parameters.Options |= TlsOptions.StayConnected;
						// With ForceSilentCcc set, SilentUnprotect is added as well.
						if (this.activeSettings.ForceSilentCcc)
						{
							secureSocket.Parameters.Options |= TlsOptions.SilentUnprotect;
						}
						break;
					}
				}
				this.WriteCommand("REIN");
				FtpResponse response = this.ReadResponse(0);
				// A 1xx preliminary reply is followed by the real one, so one extra read is done;
				// anything other than a final 2xx reply raises.
				if (response.Group == 1)
				{
					response = this.ReadResponse(0);
				}
				if (response.Group != 2)
				{
					throw new FtpException(response);
				}
				// TLS is stopped only after the server accepts REIN. Clearing secureSocket tells
				// the finally block not to restore options on a socket that no longer carries TLS.
				if (secureSocket != null)
				{
					this.controlChannel.StopTls();
					secureSocket = null;
					this.isSecured = false;
				}
				// This is reset even when no TLS was active, so later logic treats the session as
				// plain text.
				this.sslMode = SslMode.None;
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			finally
			{
				// A socket is still set here only when the exchange failed, and in that case the
				// original options are put back.
				if (secureSocket != null)
				{
					secureSocket.Parameters.Options = savedOptions;
				}
				this.LeaveOperation();
			}
		}

		[MethodStyle]
		public void SetFileDateTime(string remotePath, DateTime newDateTime)
		{
			Ftp.ValidateRemotePath(remotePath);
			this.SetFileDateTimeCore(remotePath, newDateTime, false);
		}

		/// <summary>
		/// Sets a remote file's modification time. If MFMT is available it sends the time in UTC;
		/// otherwise it uses the MDTM set form with the time as given and, when MLST can read the
		/// time back, corrects for a server that shifted it.
		/// </summary>
		internal void SetFileDateTimeCore(string remotePath, DateTime newDateTime, bool alreadyLocked)
		{
			if (!alreadyLocked)
			{
				this.EnterOperation();
			}
			try
			{
				this.EnsureConnected();
				// Drops milliseconds but keeps Kind, because the command format carries whole
				// seconds and the later comparison with the server's time works at that
				// resolution.
				newDateTime = new DateTime(newDateTime.Year, newDateTime.Month, newDateTime.Day, newDateTime.Hour, newDateTime.Minute, newDateTime.Second, newDateTime.Kind);
				string format = "yyyyMMddHHmmss";
				if ((FtpExtensions.ModifyFileModificationTime & this.supportedExtensions & this.enabledExtensions) != 0L)
				{
					this.WriteCommand(string.Concat(new string[]
					{
						"MFMT ",
						newDateTime.ToUniversalTime().ToString(format),
						" ",
						remotePath
					}));
					this.ReadResponse(2);
				}
				else
				{
					// Queries the current time with MDTM first, so a failed reply or an unparsable
					// time stops here before the set form is tried.
					this.WriteCommand("MDTM " + remotePath);
					FtpResponse response = this.ReadResponse(2);
					FtpResponseParser.ParseModifiedTime(response.Raw);
					this.WriteCommand(string.Concat(new string[]
					{
						"MDTM ",
						newDateTime.ToString(format),
						" ",
						remotePath
					}));
					// The reply is read with no expected group, so an unsupported set form turns
					// into a clear "not supported" error.
					response = this.ReadResponse(0);
					if (response.Group != 2)
					{
						throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailure, response);
					}
					// Reads the time back through MLST to detect an offset the server applied.
					// Example: 12:00:00 is sent and MLST reports 10:00:00, so the difference is +2
					// h, more than one minute, and 14:00:00 is sent to make up for the shift.
					if (this.MlstSupported && !this.activeSettings.ForceMdtmForGetFileDateTime)
					{
						this.WriteCommand("MLST " + this.QuotePath(remotePath));
						response = this.ReadResponse(2);
						DateTime serverDateTime = this.ParseModifiedTime(response);
						TimeSpan timeSpan = newDateTime - serverDateTime;
						// Differences of up to one minute are accepted; only larger ones cause the
						// second MDTM.
						if (Math.Abs(timeSpan.TotalMinutes) > 1.0)
						{
							newDateTime += timeSpan;
							this.WriteCommand("MDTM " + newDateTime.ToString(format) + " " + remotePath);
							response = this.ReadResponse(0);
							if (response.Group != 2)
							{
								throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailure, response);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			finally
			{
				if (!alreadyLocked)
				{
					this.LeaveOperation();
				}
			}
		}

		/// <summary>
		/// Turns an MLST reply into its modification time. It tries the settings-aware parser first
		/// and the plain MLSD line parser as a fallback, and rejects the reply if both return null.
		/// </summary>
		private DateTime ParseModifiedTime(FtpResponse response)
		{
			string text = FtpResponseParser.ParseMachineListing(response.Raw);
			FtpItem ftpItem = FtpItem.ParseCore(text, FtpListingType.MachineProcessingList, this.activeSettings);
			if (ftpItem == null)
			{
				ftpItem = ListingParser.ParseMlsdLine(text, true);
			}
			if (ftpItem == null)
			{
				throw new FtpException("Invalid item format.", FtpExceptionStatus.UnclassifiableError, response);
			}
			return ftpItem.Modified;
		}

		[MethodStyle]
		public long GetFileLength(string remotePath)
		{
			Ftp.ValidateRemotePath(remotePath);
			return this.GetFileLengthCore(remotePath);
		}

		/// <summary>
		/// Runs GetFileSizeCore inside the operation wrapper after making sure the connection is
		/// open.
		/// </summary>
		private long GetFileLengthCore(string remotePath)
		{
			this.EnterOperation();
			long result;
			try
			{
				this.EnsureConnected();
				result = this.GetFileSizeCore(remotePath);
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			finally
			{
				this.LeaveOperation();
			}
			return result;
		}

		[MethodStyle]
		public bool FileExists(string remotePath)
		{
			Ftp.ValidateRemotePath(remotePath);
			return this.FileExistsCore(remotePath);
		}

		private bool FileExistsCore(string remotePath)
		{
			this.EnterOperation();
			bool result;
			try
			{
				this.EnsureConnected();
				// The current directory and the root are reported as not being files, without
				// asking the server.
				if (remotePath == "." || remotePath == "/")
				{
					result = false;
				}
				else
				{
					result = this.QueryFileExists(remotePath);
				}
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			finally
			{
				this.LeaveOperation();
			}
			return result;
		}

		[MethodStyle]
		public bool DirectoryExists(string remotePath)
		{
			Ftp.ValidateRemotePath(remotePath);
			return this.DirectoryExistsCore(remotePath);
		}

		private bool DirectoryExistsCore(string remotePath)
		{
			this.EnterOperation();
			bool result;
			try
			{
				this.EnsureConnected();
				// The current directory and the root count as existing, so true is returned
				// without a server round trip.
				if (remotePath == "." || remotePath == "/")
				{
					result = true;
				}
				else
				{
					result = this.QueryDirectoryExists(remotePath);
				}
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			finally
			{
				this.LeaveOperation();
			}
			return result;
		}

		/// <summary>
		/// Asks the server for the checksum of a file or byte range and returns the reply
		/// description lower-cased with the invariant culture, so hex digits compare equal whatever
		/// case the server uses. The extension must be both supported and enabled, otherwise the
		/// call fails before anything is sent.
		/// </summary>
		internal string RequestChecksum(FtpChecksumType type, string remotePath, int offset, long count, bool lockSession)
		{
			string command;
			FtpExtensions extension;
			switch (type)
			{
			case FtpChecksumType.Crc:
				command = "XCRC";
				extension = FtpExtensions.CrcChecksum;
				break;
			case FtpChecksumType.MD5:
				extension = FtpExtensions.MD5Hash;
				command = "XMD5";
				break;
			case FtpChecksumType.SHA1:
				extension = FtpExtensions.SHA1Hash;
				command = "XSHA1";
				break;
			default:
				// An invalid type is rejected before the lock is taken, so it never touches the
				// session.
				throw ArgumentChecks.CreateArgumentOutOfRange("type", type, "Argument is out of range of valid values.");
			}
			if (lockSession)
			{
				this.EnterOperation();
			}
			string result;
			try
			{
				this.EnsureConnected();
				if ((this.supportedExtensions & this.enabledExtensions & extension) != 0L)
				{
					// Paths containing spaces are quoted so the words of the path are not read as
					// range arguments.
					if (remotePath.IndexOf(' ') >= 0)
					{
						remotePath = "\"" + remotePath + "\"";
					}
					// A count of -1 omits the range. Otherwise the range end is offset plus count,
					// for example offset 100 and count 50 send "XMD5 path 100 150". Servers with
					// CountBasedRange naming get the count itself instead: "100 50".
					if (count > -1L)
					{
						long end = count + offset;
						if (this.namingFormat == FtpNamingFormat.CountBasedRange)
						{
							end = count;
						}
						this.WriteCommand(string.Format("{0} {1} {2} {3}", new object[]
						{
							command,
							remotePath,
							offset,
							end
						}));
					}
					else
					{
						this.WriteCommand(string.Format("{0} {1}", command, remotePath));
					}
				}
				else
				{
					throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailure);
				}
				FtpResponse response = this.ReadResponse(2);
				result = response.Description.ToLower(CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			finally
			{
				if (lockSession)
				{
					this.LeaveOperation();
				}
			}
			return result;
		}

		/// <summary>
		/// Writes a raw command without reading its reply. The caller must read it with
		/// ReadResponse, or it stays queued ahead of the next command's reply.
		/// </summary>
		[MethodStyle]
		public void SendCommand(string command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (command.Length == 0)
			{
				throw new ArgumentException("Command has zero length.", "command");
			}
			this.SendCommandCore(command);
		}

		private void SendCommandCore(string command)
		{
			this.EnterOperation();
			try
			{
				this.EnsureConnected();
				this.WriteCommand(command);
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			finally
			{
				this.LeaveOperation();
			}
		}

		[MethodStyle]
		public FtpResponse ReadResponse()
		{
			return this.ReadResponseCore();
		}

		/// <summary>
		/// Reads one reply with no expected group, so any code is returned rather than thrown.
		/// </summary>
		private FtpResponse ReadResponseCore()
		{
			this.EnterOperation();
			FtpResponse result;
			try
			{
				this.EnsureConnected();
				result = this.ReadResponse(0);
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			finally
			{
				this.LeaveOperation();
			}
			return result;
		}

		/// <summary>
		/// Probes the control connection without throwing on network failures: it returns null when
		/// healthy, or a SocketException after closing the connection. It also drives the
		/// keep-alive cycle, where idleSinceTick is null while no NOOP is outstanding and holds the
		/// send tick while one is.
		/// </summary>
		private SocketException CheckConnectionHealth()
		{
			this.EnterOperation();
			SocketException result;
			try
			{
				this.EnsureConnected();
				// A false poll result is treated as the peer having closed. 10054 is the socket
				// code for a reset connection, which CheckConnectionState maps to
				// ConnectionClosed.
				if (!this.controlChannel.PollForData())
				{
					this.WriteLog(LogLevel.Info, "Info", "Control connection closed.", new object[0]);
					this.CloseConnection(CloseReason.ConnectionClosed);
					result = new SocketException(10054);
				}
				else
				{
					if (this.clientAuthenticated)
					{
						if (this.idleSinceTick == null)
						{
							int keepAliveInterval = this.activeSettings.keepAliveIdleIntervalMs;
							// A NOOP is sent only when keep-alive is enabled, no reply bytes are
							// pending, and the channel has been idle longer than the interval. For
							// example, an interval of 60000 ms with last activity 61000 ms ago
							// sends one.
							if (keepAliveInterval > 0 && this.controlChannel.ReceivedByteCount == 0)
							{
								int idleTime = Environment.TickCount - this.controlChannel.LastActivityTick;
								if (idleTime > keepAliveInterval)
								{
									string text = "NOOP";
									this.WriteCommand(text);
									this.OnCommandSent(text);
									// Marks the NOOP as outstanding and also counts it as a send
									// for the empty-send timer below.
									this.idleSinceTick = (this.lastSendTick = new int?(Environment.TickCount));
								}
							}
						}
						else
						{
							FtpResponse ftpResponse = null;
							// The NOOP reply is read only if bytes have already arrived, so this
							// branch does not wait on the socket.
							if (this.controlChannel.ReceivedByteCount > 0)
							{
								ftpResponse = this.controlChannel.ReadResponse();
							}
							if (ftpResponse != null)
							{
								this.idleSinceTick = null;
							}
							else
							{
								// Tick differences use int subtraction, which stays correct across
								// TickCount wrap-around. The connection is closed only when a
								// positive timeout has passed with the NOOP still unanswered.
								int waitTime = Environment.TickCount - this.idleSinceTick.Value;
								if (waitTime > this.timeout && this.timeout > 0)
								{
									this.WriteLog(LogLevel.Info, "Info", "Server is unresponsive, closing control connection.", new object[0]);
									this.CloseConnection(CloseReason.ConnectionError);
									result = new SocketException(10054);
									return result;
								}
							}
						}
					}
					TlsSocket tlsSocket = this.controlChannel.SecureSocket;
					// Unless the settings turn it off, an empty send goes out on the TLS socket
					// when more than 10 s have passed since the last send. With no recorded send
					// the gap counts as int.MaxValue, so the first check always sends.
					if (tlsSocket != null && !this.activeSettings.SslDoNotInsertEmptyFragment)
					{
						int sinceLastSend = (this.lastSendTick != null) ? (Environment.TickCount - this.lastSendTick.Value) : 2147483647;
						if (sinceLastSend > 10000)
						{
							tlsSocket.Send(new byte[0]);
							this.lastSendTick = new int?(Environment.TickCount);
						}
					}
					result = null;
				}
			}
			catch (TlsException ex)
			{
				// Every TLS failure closes the connection and is reported as a reset; only the
				// close reason tells a clean close apart from a layer error.
				if (ex.Status == NetConnectionExceptionStatus.ConnectionClosed)
				{
					this.WriteLog(LogLevel.Info, "Info", "TLS/SSL connection closed: ", new object[]
					{
						ex
					});
					this.CloseConnection(CloseReason.ConnectionClosed);
				}
				else
				{
					this.WriteLog(LogLevel.Info, "Info", "Error on TLS/SSL layer:", new object[]
					{
						ex
					});
					this.CloseConnection(CloseReason.ConnectionError);
				}
				result = new SocketException(10054);
			}
			catch (SocketException ex2)
			{
				this.WriteLog(LogLevel.Info, "Info", "Socket error:", new object[]
				{
					ex2
				});
				this.CloseConnection(CloseReason.ConnectionError);
				result = ex2;
			}
			catch (Exception ex3)
			{
				// Anything that is neither a TLS nor a socket failure goes through normal error
				// handling and is thrown.
				this.HandleError(ex3);
				throw;
			}
			finally
			{
				this.LeaveOperation();
			}
			return result;
		}

		/// <summary>
		/// Throwing form of CheckConnectionHealth: a reset maps to ConnectionClosed and any other
		/// socket code to SocketError.
		/// </summary>
		public void CheckConnectionState()
		{
			SocketException ex = this.CheckConnectionHealth();
			if (ex != null)
			{
				throw new FtpException(ex, (ex.NativeErrorCode == 10054) ? FtpExceptionStatus.ConnectionClosed : FtpExceptionStatus.SocketError);
			}
		}

		/// <summary>
		/// Non-throwing form. A disposed object still throws, and a disconnected one reports
		/// failure with code 0 without touching the network. Otherwise the socket code from the
		/// health probe is returned.
		/// </summary>
		public FtpConnectionState GetConnectionState()
		{
			if (this.state == FtpState.Disposed)
			{
				throw new ObjectDisposedException(Ftp.ProtocolName);
			}
			if (!this.isConnected)
			{
				return new FtpConnectionState(false, 0);
			}
			SocketException ex = this.CheckConnectionHealth();
			if (ex == null)
			{
				return FtpConnectionState.Successful;
			}
			return new FtpConnectionState(false, ex.NativeErrorCode);
		}

		/// <summary>
		/// Reads a pending reply from the control channel within timeLimit milliseconds, or returns
		/// null if none arrives. In Ready it polls once for one microsecond and returns at once if
		/// there is no data. Sending and Processing switch to Reading, and any other state cannot
		/// be flushed.
		/// </summary>
		public FtpResponse Flush(int timeLimit)
		{
			if (timeLimit < 0)
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("timeLimit", timeLimit, "Timeout is out of range of valid values.");
			}
			this.EnterOperation();
			FtpResponse result;
			try
			{
				this.EnsureConnected();
				ISocket rawSocket = this.controlChannel.RawSocket;
				switch (this.state)
				{
				case FtpState.Ready:
					if (!rawSocket.Poll(1, SocketSelectMode.SelectRead))
					{
						return null;
					}
					break;
				case FtpState.Sending:
				case FtpState.Processing:
					this.SetState(FtpState.Reading);
					break;
				case FtpState.Reading:
					break;
				default:
				{
					string message = string.Format("Cannot flush control connection because the Ftp object is {0}.", this.state.ToString().ToLower());
					throw new InvalidOperationException(message);
				}
				}
				// Socket.Poll takes microseconds, hence the factor of 1000. In Ready this wait is
				// skipped because data was already found above.
				if (this.state != FtpState.Ready && !rawSocket.Poll(timeLimit * 1000, SocketSelectMode.SelectRead))
				{
					// Nothing arrived in time, so the object goes back to Ready and the pending
					// exchange is dropped.
					this.SetState(FtpState.Ready);
					result = null;
				}
				else
				{
					FtpResponse ftpResponse = this.ReadResponse(0);
					// A 1xx or 3xx reply is intermediate, so one more reply is read and returned
					// in its place.
					if (ftpResponse.Group == 1 || ftpResponse.Group == 3)
					{
						ftpResponse = this.ReadResponse(0);
					}
					result = ftpResponse;
				}
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			finally
			{
				this.LeaveOperation();
			}
			return result;
		}

		public override string ToString()
		{
			return string.Format("{0}({1})", Ftp.ProtocolName, base.InstanceId);
		}

		[MethodStyle]
		public string Login(string userName, string password)
		{
			return this.Login(userName, password, (string)null);
		}

		/// <summary>
		/// The reply text from the login is discarded because the interface method returns nothing.
		/// </summary>
		void IFtpClient.Login(string userName, string password)
		{
			this.Login(userName, password, (string)null);
		}

		Task IFtpClient.LoginAsync(string userName, string password, object state)
		{
			return this.LoginAsync(userName, password, state);
		}

		FileItem IFtpClient.GetInfo(string remotePath, bool failIfNotFound)
		{
			return this.GetFtpItem(remotePath, failIfNotFound);
		}

		Task<FileItem> IFtpClient.GetInfoAsync(string remotePath, bool failIfNotFound, object state)
		{
			// TaskConverter converts the task's FtpItem result to the interface's FileItem type;
			// the other async members convert their collection results the same way.
			return TaskConverter.ConvertTask<FileItem, FtpItem>(this.GetObjectInfoAsync(remotePath, failIfNotFound, state));
		}

		FileItemCollection IFtpClient.GetList()
		{
			return this.GetList();
		}

		Task<FileItemCollection> IFtpClient.GetListAsync(string arguments, object state)
		{
			return TaskConverter.ConvertTask<FileItemCollection, FtpItemCollection>(this.GetListAsync(arguments, state));
		}

		Task<FileItemCollection> IFtpClient.GetListAsync(object state)
		{
			return TaskConverter.ConvertTask<FileItemCollection, FtpItemCollection>(this.GetListAsync(state));
		}

		FileItemCollection IFtpClient.GetList(string arguments)
		{
			return this.GetList(arguments);
		}

		FileItemCollection IFtpClient.GetItems(string remotePath)
		{
			return this.GetItems(remotePath);
		}

		FileItemCollection IFtpClient.GetItems(string remotePath, SearchMode traversalMode)
		{
			return this.GetItems(remotePath, traversalMode);
		}

		Task<FileItemCollection> IFtpClient.GetItemsAsync(string remotePath, SearchMode traversalMode, object state)
		{
			Task<FtpItemCollection> itemsAsync = this.GetItemsAsync(remotePath, traversalMode, state);
			return TaskConverter.ConvertTask<FileItemCollection, FtpItemCollection>(itemsAsync);
		}

		FileItemCollection IFtpClient.GetItems(TransferFileList set)
		{
			return this.GetItems(set);
		}

		Task<FileItemCollection> IFtpClient.GetItemsAsync(TransferFileList set, object state)
		{
			Task<FtpItemCollection> itemsAsync = this.GetItemsAsync(set, state);
			return TaskConverter.ConvertTask<FileItemCollection, FtpItemCollection>(itemsAsync);
		}

		void IFtpClient.Disconnect()
		{
			this.Disconnect();
		}

		Task IFtpClient.DisconnectAsync(object state)
		{
			return this.DisconnectAsync(state);
		}

		/// <summary>
		/// STOU lets the server choose the name, so no remote path is passed and the reply
		/// description is returned instead of a byte count.
		/// </summary>
		[MethodStyle]
		public string PutUniqueFile(Stream sourceStream)
		{
			Ftp.ValidateUploadStream(sourceStream, 0L);
			return this.UploadStreamCore("STOU", null, sourceStream, 0L, -1L, this.CreateStreamTransferCompletion(FileTransferType.Upload, null, sourceStream)).ResponseDescription;
		}

		[MethodStyle]
		public string PutUniqueFile(string localPath)
		{
			Ftp.ValidateLocalTransfer(localPath, 0L, 0L);
			return this.UploadFileCore("STOU", null, localPath, 0L, 0L, -1L, this.CreateTransferCompletion(FileTransferType.Upload, null, localPath)).ResponseDescription;
		}

		public Stream GetDownloadStream(string remotePath)
		{
			return this.GetDownloadStream(remotePath, SeekOrigin.Begin, 0L);
		}

		public Stream GetUploadStream(string remotePath)
		{
			return this.GetUploadStream(remotePath, SeekOrigin.Begin, 0L);
		}

		[MethodStyle]
		public void KeepAlive()
		{
			this.KeepAliveCore();
		}

		/// <summary>
		/// NOOP goes through SendCommand with false, the same argument ChangeDirectoryCore passes
		/// as alreadyLocked when its caller holds no lock.
		/// </summary>
		private void KeepAliveCore()
		{
			this.SendCommand("NOOP", false);
		}

		[MethodStyle]
		public string[] GetRawList()
		{
			return this.GetRawListCore(null, FtpListingType.List);
		}

		[MethodStyle]
		public string[] GetRawList(string arguments)
		{
			return this.GetRawListCore(arguments, FtpListingType.List);
		}

		[MethodStyle]
		public string[] GetNameList(string arguments)
		{
			return this.GetRawListCore(arguments, FtpListingType.NameList);
		}

		[MethodStyle]
		public string[] GetNameList()
		{
			return this.GetRawListCore(null, FtpListingType.NameList);
		}

		[MethodStyle]
		public string GetSystemName()
		{
			return this.GetSystemNameCore();
		}

		/// <summary>
		/// Returns the text of the SYST reply as extracted by the parser.
		/// </summary>
		private string GetSystemNameCore()
		{
			string raw = this.SendCommand("SYST", false).Raw;
			return FtpResponseParser.GetResponseText(raw);
		}

		[MethodStyle]
		public string Site(string command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (command.Length == 0)
			{
				throw new ArgumentException("Command has zero length.", "command");
			}
			return this.SiteCore(command);
		}

		/// <summary>
		/// Prepends "SITE " to the command and returns the raw reply, including its code.
		/// </summary>
		private string SiteCore(string command)
		{
			return this.SendCommand("SITE " + command, false).Raw;
		}

		[MethodStyle]
		public void DeleteFile(string remotePath)
		{
			Ftp.ValidateRemotePath(remotePath);
			this.DeleteFileCore(remotePath, this.CreatePathCompletion(remotePath));
		}

		internal void DeleteFileCore(string remotePath, CommandCompletion completion)
		{
			this.ExecuteCommand("DELE " + remotePath, completion);
		}

		/// <summary>
		/// Checks the mode and the path against the server's separators, logs the batch call at
		/// Warning level, and then deletes through the shared transfer adapter.
		/// </summary>
		[MethodStyle]
		public void Delete(string remotePath, SearchMode traversalMode)
		{
			Ftp.ValidateRemotePath(remotePath);
			EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");
			PathValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");
			this.WriteLog(LogLevel.Warning, "Batch", "Calling Delete(string = '{0}', TraversalMode = '{1}').", new object[]
			{
				remotePath,
				traversalMode
			});
			this.DeleteCore(new RemotePathFileSet(remotePath, traversalMode, FileTransferType.Delete, false));
		}

		[MethodStyle]
		public void Delete(TransferFileList set)
		{
			if (set == null)
			{
				throw new ArgumentNullException("set", "Set cannot be null.");
			}
			this.WriteLog(LogLevel.Warning, "Batch", "Calling Delete(FileSet = '{0}').", new object[]
			{
				set.BasePath
			});
			this.DeleteCore(new RemotePathFileSet(set));
		}

		private void DeleteCore(RemotePathFileSet operationArgs)
		{
			this.EnterOperation();
			try
			{
				this.EnsureConnected();
				// The adapter gets the async state of a running asynchronous operation, or null
				// for a synchronous call; OverwriteMode.ThrowException is passed.
				FtpFileTransferAdapter adapter = new FtpFileTransferAdapter(this, (this.asyncOperation == null) ? null : ((IAsyncResult)this.asyncOperation).AsyncState);
				adapter.TransferItems(FileTransferType.Delete, operationArgs, null, FileCopyType.Copy, FileModeMode.None, this.Settings.MultiFileLinkMode, OverwriteMode.ThrowException);
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			finally
			{
				this.LeaveOperation();
			}
		}

		[MethodStyle]
		public void ChangeDirectory(string remotePath)
		{
			if (remotePath == null)
			{
				throw new ArgumentNullException("remotePath", "Path cannot be null.");
			}
			if (remotePath.IndexOfAny(Ftp.InvalidPathChars) >= 0)
			{
				throw new ArgumentException("Illegal characters in path.", "remotePath");
			}
			this.ChangeDirectoryCore(remotePath, false);
		}

		/// <summary>
		/// Maps special paths to commands: an empty path sends a bare CWD, "." sends nothing, ".."
		/// sends CDUP, and any other path is sent after CWD.
		/// </summary>
		internal void ChangeDirectoryCore(string remotePath, bool alreadyLocked)
		{
			if (remotePath.Length == 0)
			{
				this.SendCommand("CWD", alreadyLocked);
				return;
			}
			if (remotePath == ".")
			{
				return;
			}
			if (remotePath == "..")
			{
				this.SendCommand("CDUP", alreadyLocked);
				return;
			}
			this.SendCommand("CWD " + remotePath, alreadyLocked);
		}

		[MethodStyle]
		public void RemoveDirectory(string remotePath)
		{
			Ftp.ValidateRemotePath(remotePath);
			this.RemoveDirectoryCore(remotePath, this.CreatePathCompletion(remotePath));
		}

		internal void RemoveDirectoryCore(string remotePath, CommandCompletion completion)
		{
			this.ExecuteCommand("RMD " + remotePath, completion);
		}

		[MethodStyle]
		public string GetCurrentDirectory()
		{
			return this.GetCurrentDirectoryCore();
		}

		[MethodStyle]
		public DateTime GetFileDateTime(string remotePath)
		{
			Ftp.ValidateRemotePath(remotePath);
			return this.GetFileDateTimeCore(remotePath, false);
		}

		/// <summary>
		/// Uses MLST unless it is unavailable or ForceMdtmForGetFileDateTime is set, and parses the
		/// reply with the matching parser. The command is sent before the try block, so only parse
		/// failures pass through HandleError here.
		/// </summary>
		private DateTime GetFileDateTimeCore(string remotePath, bool alreadyLocked)
		{
			bool useMlst = this.MlstSupported && !this.activeSettings.ForceMdtmForGetFileDateTime;
			FtpResponse ftpResponse = this.SendCommand((useMlst ? "MLST " : "MDTM ") + this.QuotePath(remotePath), alreadyLocked);
			DateTime result;
			try
			{
				if (useMlst)
				{
					result = this.ParseModifiedTime(ftpResponse);
				}
				else
				{
					result = FtpResponseParser.ParseModifiedTime(ftpResponse.Raw);
				}
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
				throw;
			}
			return result;
		}

		/// <summary>
		/// A configured upload command replaces STOR for every PutFile overload.
		/// </summary>
		internal string GetUploadCommand()
		{
			if (this.activeSettings.UploadCommand != null)
			{
				return this.activeSettings.UploadCommand;
			}
			return "STOR";
		}

		[MethodStyle]
		public long PutFile(Stream sourceStream, string remotePath)
		{
			Ftp.ValidateUploadStream(sourceStream, 0L);
			Ftp.ValidateRemotePath(remotePath);
			// A remote offset of 0 and a length of -1 are passed, and the number of bytes from the
			// upload result is returned.
			return this.UploadStreamCore(this.GetUploadCommand(), remotePath, sourceStream, 0L, -1L, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream)).Bytes;
		}

		[MethodStyle]
		public long PutFile(string localPath, string remotePath)
		{
			Ftp.ValidateLocalTransfer(localPath, 0L, 0L);
			Ftp.ValidateRemotePath(remotePath);
			return this.UploadFileCore(this.GetUploadCommand(), remotePath, localPath, 0L, 0L, -1L, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath)).Bytes;
		}

		[MethodStyle]
		public long PutFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
		{
			Ftp.ValidateUploadStream(sourceStream, length);
			Ftp.ValidateRemoteOffset(remotePath, remoteOffset);
			return this.UploadStreamCore(this.GetUploadCommand(), remotePath, sourceStream, remoteOffset, length, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream)).Bytes;
		}

		[MethodStyle]
		public long PutFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length)
		{
			Ftp.ValidateLocalTransfer(localPath, localOffset, length);
			Ftp.ValidateRemoteOffset(remotePath, remoteOffset);
			return this.UploadFileCore(this.GetUploadCommand(), remotePath, localPath, remoteOffset, localOffset, length, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath)).Bytes;
		}

		[MethodStyle(OldStyleOnly = true)]
		public long AppendFile(Stream sourceStream, string remotePath)
		{
			Ftp.ValidateUploadStream(sourceStream, 0L);
			Ftp.ValidateRemotePath(remotePath);
			return this.UploadStreamCore("APPE", remotePath, sourceStream, 0L, -1L, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream)).Bytes;
		}

		[MethodStyle(OldStyleOnly = true)]
		public long AppendFile(string localPath, string remotePath)
		{
			Ftp.ValidateLocalPath(localPath);
			Ftp.ValidateRemotePath(remotePath);
			return this.UploadFileCore("APPE", remotePath, localPath, 0L, 0L, -1L, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath)).Bytes;
		}

		[MethodStyle]
		public long AppendFile(Stream sourceStream, string remotePath, long length)
		{
			Ftp.ValidateUploadStream(sourceStream, length);
			Ftp.ValidateRemotePath(remotePath);
			return this.UploadStreamCore("APPE", remotePath, sourceStream, 0L, length, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream)).Bytes;
		}

		[MethodStyle]
		public long AppendFile(string localPath, string remotePath, long localOffset, long length)
		{
			Ftp.ValidateLocalTransfer(localPath, localOffset, length);
			Ftp.ValidateRemotePath(remotePath);
			// APPE is always given remote offset 0; only the local offset and length vary.
			return this.UploadFileCore("APPE", remotePath, localPath, 0L, localOffset, length, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath)).Bytes;
		}

		/// <summary>
		/// Downloads from remote offset 0 into the stream.
		/// </summary>
		[MethodStyle]
		public long GetFile(string remotePath, Stream outputStream)
		{
			return this.GetFile(remotePath, outputStream, 0L);
		}

		[MethodStyle]
		public long GetFile(string remotePath, string localPath)
		{
			return this.GetFile(remotePath, localPath, 0L, 0L);
		}

		/// <summary>
		/// Lists the checksum types the server advertised, in the order CRC, MD5, SHA1, or an empty
		/// array when there are none. It locks syncLock directly instead of using the operation
		/// wrapper and reads only supportedExtensions, while RequestChecksum also requires each
		/// type to be enabled.
		/// </summary>
		public FtpChecksumType[] GetSupportedChecksumTypes()
		{
			Monitor.Enter(syncLock);
			FtpChecksumType[] result;
			try
			{
				if (!this.isConnected)
				{
					throw new InvalidOperationException("Not logged on.");
				}
				ArrayList arrayList = new ArrayList();
				if ((this.supportedExtensions & FtpExtensions.CrcChecksum) != FtpExtensions.None)
				{
					arrayList.Add(FtpChecksumType.Crc);
				}
				if ((this.supportedExtensions & FtpExtensions.MD5Hash) != FtpExtensions.None)
				{
					arrayList.Add(FtpChecksumType.MD5);
				}
				if ((this.supportedExtensions & FtpExtensions.SHA1Hash) != FtpExtensions.None)
				{
					arrayList.Add(FtpChecksumType.SHA1);
				}
				result = (FtpChecksumType[])arrayList.ToArray(typeof(FtpChecksumType));
			}
			finally
			{
				Monitor.Exit(syncLock);
			}
			return result;
		}

		[MethodStyle]
		public string GetRemoteChecksum(FtpChecksumType type, string remotePath)
		{
			return this.GetRemoteChecksum(type, remotePath, 0, -1L);
		}

		/// <summary>
		/// offset must be zero or more and count at least -1, where -1 means to the end of the
		/// file. A positive offset needs an explicit count, so offset 10 with count -1 is rejected.
		/// </summary>
		[MethodStyle]
		public string GetRemoteChecksum(FtpChecksumType type, string remotePath, int offset, long count)
		{
			if (offset < 0)
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("offset", offset, "Argument is out of range of valid values.");
			}
			if (count < -1L)
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("count", count, "Argument is out of range of valid values.");
			}
			if (offset > 0 && count < 0L)
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("count", count, "Argument is out of range of valid values.");
			}
			ChecksumTypeValidator.Validate(type, "type");
			Ftp.ValidateRemotePath(remotePath);
			return this.RequestChecksum(type, remotePath, offset, count, true);
		}

		/// <summary>
		/// The invalid path characters are fetched on first use and cached in a static field for
		/// later calls.
		/// </summary>
		internal static char[] InvalidLocalChars
		{
			get
			{
				if (Ftp.invalidPathChars == null)
				{
					Ftp.invalidPathChars = Path.GetInvalidPathChars();
				}
				return Ftp.invalidPathChars;
			}
		}

		/// <summary>
		/// Checksums a local file or byte range, opening it read-only with shared read access,
		/// seeking to a positive offset, and closing it even when hashing fails.
		/// </summary>
		private static string ComputeFileChecksum(FtpChecksumType type, string localPath, int offset, long count)
		{
			FileStream fileStream = LocalFileHelper.CreateCheckedFileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read, new LocalFileHelper.ExceptionFactory(Ftp.CreateException));
			string result;
			try
			{
				if (offset > 0)
				{
					fileStream.Seek(offset, SeekOrigin.Begin);
				}
				result = Ftp.ComputeStreamChecksum(type, fileStream, count);
			}
			finally
			{
				fileStream.Close();
			}
			return result;
		}
	}
}
