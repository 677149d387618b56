/*
 * Implements FTP client operations on one control connection: remote file metadata (time, length,
 * existence), server-side and local checksums, raw commands, directory changes, deletes, and thin
 * upload, append and download wrappers. Most public members validate their arguments and then call
 * a private overload that takes `isNestedCall`. That overload takes the instance lock only when it
 * is false, calls PrepareOutgoingRequest, runs the command/response exchange, and passes any
 * exception through ProcessException before rethrowing. Server capabilities are tested as bit
 * flags that must be set in both `___ddD9C` and `___ddJ8C`. IsConnected also runs a background
 * NOOP and TLS empty-fragment keep-alive through the `___ddS9C`/`___ddT9C` tick stamps.
 */
using AlsaVia.FileSystem;
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlsaVia;
using AlsaVia.Collections;
using AlsaVia.Connection;
using AlsaVia.Security.Cryptography;
using AlsaVia.IO;
using AlsaVia.Common;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/main/*'/>
	public partial class Ftp : ClientConnector, IFileTransferClient
	{
		/// <summary>
		/// Sets the remote file's modification time, not a data connection. The time is truncated
		/// to whole seconds first, so 12:00:00.750 is sent as 12:00:00. If both flag fields allow
		/// MFMT, one MFMT with the UTC time is sent. Otherwise it uses the MDTM form with a time
		/// argument, and may verify the result via MLST. When isNestedCall is true, the caller must
		/// already hold the lock.
		/// </summary>
		internal void OpenDataConnection(string remotePath, DateTime modificationTime, bool isNestedCall)
		{
			if (!isNestedCall) Lock();

			try
			{
				PrepareOutgoingRequest();
				modificationTime = new DateTime(
					modificationTime.Year, modificationTime.Month, modificationTime.Day,
					modificationTime.Hour, modificationTime.Minute, modificationTime.Second,
					modificationTime.Kind);
				string timeFormat = "yyyyMMddHHmmss";

				if ((___ddD9C & ___ddJ8C & FtpExtensions.ModifyFileTime) != 0)
				{
					// MFMT carries the time converted to UTC, while the MDTM branch below formats
					// the value as given, without conversion.
					SendCommandOnly(
						"MFMT " +
						modificationTime.ToUniversalTime().ToString(timeFormat) +
						" " + remotePath);
					ReadSingleResponse(2);
				}
				else
				{
					// The file's current time is queried with plain MDTM before it is set; the
					// parsed value is not kept.
					SendCommandOnly("MDTM " + remotePath);
					FtpResponse response = ReadSingleResponse(2);
					FtpClientHelper.ParseMdtmResponse(response.Raw);

					SendCommandOnly("MDTM " + modificationTime.ToString(timeFormat) + " " + remotePath);
					// Read with 0 and checked by hand, so any non-2xx reply becomes an "operation
					// is not supported" FtpException carrying that response.
					response = ReadSingleResponse(0);
					if (response.Group != 2)
						throw new FtpException(
							"The requested operation is not supported.",
							FtpExceptionStatus.OperationFailure, response);

					// NOTE: Some servers return the file time in local time zone even though
					//   they declare UTC.
					if (___ddAFD && !___ddD8C.ForceMdtmForGetFileDateTime)
					{
						// Reads the time back and compares it with the one sent. Example: sending
						// 12:00:00 and reading back 10:00:00 gives a +2h correction, so 14:00:00
						// is sent next. Differences of one minute or less are ignored.
						SendCommandOnly("MLST " + FormatPath(remotePath));
						response = ReadSingleResponse(2);
						DateTime serverTime = ParseMlstResponse(response);
						TimeSpan timeCorrection = modificationTime - serverTime;
						if (Math.Abs(timeCorrection.TotalMinutes) > 1)
						{
							modificationTime += timeCorrection;
							SendCommandOnly("MDTM " + modificationTime.ToString(timeFormat) + " " + remotePath);
							response = ReadSingleResponse(0);
							if (response.Group != 2)
								throw new FtpException(
									"The requested operation is not supported.",
									FtpExceptionStatus.OperationFailure, response);
						}
					}
				}
			}
			catch (Exception ex) { ProcessException(ex); throw; }
			finally { if (!isNestedCall) Unlock(); }
		}

		/// <summary>
		/// Strips the reply code and parses what remains as a machine listing entry using the
		/// settings in `___ddD8C`. If that yields null, it retries with FtpListingHelper. If both
		/// parsers fail, it throws UnclassifiableError; otherwise it returns the entry's Modified
		/// time.
		/// </summary>
		private DateTime ParseMlstResponse(FtpResponse response)
		{
			string entryLine = FtpClientHelper.TrimResponseCode(response.Raw);
			FtpItem item = FtpItem.ParseLine(entryLine,
				FtpListingType.MachineProcessingList, ___ddD8C);
			if (item == null)
				item = FtpListingHelper.ParseLine(entryLine, true);
			if (item == null)
				throw new FtpException("Invalid item format.", FtpExceptionStatus.UnclassifiableError, response);
			return item.Modified;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getFileLength1/*'/>
		[UnlockDisconnectedOperation]
		public long GetFileLength(string remotePath)
		{
			ValidateRemotePath(remotePath);
			return GetFileLength(remotePath, false);
		}

		/// <summary>
		/// Lock-wrapped call to QueryFileLength. Nested callers must already hold the lock.
		/// </summary>
		private long GetFileLength(string remotePath, bool isNestedCall)
		{
			if (!isNestedCall) Lock();

			try
			{
				PrepareOutgoingRequest();
				return QueryFileLength(remotePath);
			}
			catch (Exception ex) { ProcessException(ex); throw; }
			finally { if (!isNestedCall) Unlock(); }
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/fileExists1/*'/>
		[UnlockDisconnectedOperation]
		public bool FileExists(string remotePath)
		{
			ValidateRemotePath(remotePath);
			return FileExists(remotePath, false);
		}

		private bool FileExists(string remotePath, bool isNestedCall)
		{
			if (!isNestedCall) Lock();

			try
			{
				PrepareOutgoingRequest();
				// "." and "/" are reported as not being files without contacting the server;
				// DirectoryExists treats the same two paths as existing directories.
				if ((remotePath == ".") || (remotePath == "/")) return false;
				return QueryFileExists(remotePath);
			}
			catch (Exception ex) { ProcessException(ex); throw; }
			finally { if (!isNestedCall) Unlock(); }
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/directoryExists1/*'/>
		[UnlockDisconnectedOperation]
		public bool DirectoryExists(string remotePath)
		{
			ValidateRemotePath(remotePath);
			return DirectoryExists(remotePath, false);
		}

		private bool DirectoryExists(string remotePath, bool isNestedCall)
		{
			if (!isNestedCall) Lock();

			try
			{
				PrepareOutgoingRequest();
				// Short-circuits the current and root directories to true with no server round
				// trip.
				if ((remotePath == ".") || (remotePath == "/")) return true;
				return QueryDirectoryExists(remotePath);
			}
			catch (Exception ex) { ProcessException(ex); throw; }
			finally { if (!isNestedCall) Unlock(); }
		}

		/// <summary>
		/// Sends XCRC, XMD5 or XSHA1 and returns the reply description lower-cased with the
		/// invariant culture, so it compares against the lower-case hex from GetLocalFileChecksum.
		/// An unknown type throws before any lock is taken. A length of -1 asks for the whole file.
		/// shouldLock false means the caller already holds the lock.
		/// </summary>
		internal string SendFileChecksumQuery(FtpChecksumType type, string remotePath, int localOffset, long length, bool shouldLock)
		{
			string command;
			FtpExtensions checksumExtension;

			switch (type)
			{
				case FtpChecksumType.Crc:
					command = "XCRC";
					checksumExtension = FtpExtensions.CrcChecksum;
					break;
				case FtpChecksumType.MD5:
					checksumExtension = FtpExtensions.MD5Hash;
					command = "XMD5";
					break;
				case FtpChecksumType.SHA1:
					checksumExtension = FtpExtensions.SHA1Hash;
					command = "XSHA1";
					break;
				default:
					throw new ArgumentOutOfRangeException("type", type, "Argument is out of range of valid values.");
			}

			if (shouldLock) Lock();

			try
			{
				PrepareOutgoingRequest();
				// The matching extension bit must be set in both flag fields; otherwise an
				// "operation is not supported" FtpException is thrown without sending anything.
				if ((___ddD9C & ___ddJ8C & checksumExtension) != 0)
				{
					// Paths containing a space are wrapped in double quotes so the server does not
					// take the remainder as the range arguments.
					if (remotePath.IndexOf(' ') >= 0)
						remotePath = "\"" + remotePath + "\"";

					if (length > -1)
					{
						// The range is sent as start and end. Example: offset 100, length 50 sends
						// "XMD5 path 100 150"; when `___ddN9C` is Unix it sends "XMD5 path 100 50"
						// instead.
						long end = length + localOffset;
						if (___ddN9C == FtpFileSystemType.Unix)
							end = length;
						SendCommandOnly(string.Format("{0} {1} {2} {3}", command, remotePath, localOffset, end));
					}
					else
						SendCommandOnly(string.Format("{0} {1}", command, remotePath));

					FtpResponse response = ReadSingleResponse(2);
					return response.Description.ToLower(CultureInfo.InvariantCulture);
				}
				else
					throw new FtpException(
						"The requested operation is not supported.",
						FtpExceptionStatus.OperationFailure);
			}
			catch (Exception ex) { ProcessException(ex); throw; }
			finally { if (shouldLock) Unlock(); }
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/sendCommand/*'/>
		[UnlockDisconnectedOperation]
		public void SendCommand(string command)
		{
			// Null and empty commands are rejected before locking; no other syntax is checked.
			if (command == null) throw new ArgumentNullException("command");
			if (command.Length == 0) throw new ArgumentException("Command has zero length.", "command");
			SendCommand(command, false);
		}

		///<include file="_autodoc/Ftp.SendCommand.xml" path="docs/*" />
		private void SendCommand(string command, bool isNestedCall)
		{
			if (!isNestedCall) Lock();

			try
			{
				PrepareOutgoingRequest();
				SendCommandOnly(command);
			}
			catch (Exception ex) { ProcessException(ex); throw; }
			finally { if (!isNestedCall) Unlock(); }
		}

		///<include file="_autodoc/Ftp.ReadResponse.xml" path="docs/*" />
		[UnlockDisconnectedOperation]
		public FtpResponse ReadResponse()
		{
			return ReadResponse(false);
		}

		/// <summary>
		/// Reads exactly one reply of any group (0), such as the reply to a command sent with
		/// SendCommand.
		/// </summary>
		private FtpResponse ReadResponse(bool isNestedCall)
		{
			if (!isNestedCall) Lock();

			try
			{
				PrepareOutgoingRequest();
				return ReadSingleResponse(0);
			}
			catch (Exception ex) { ProcessException(ex); throw; }
			finally { if (!isNestedCall) Unlock(); }
		}

		/// <summary>
		/// Checks the control connection and returns null if it is usable. Otherwise it returns a
		/// SocketException; it does not throw one. TLS and socket failures mark the client
		/// disconnected and come back as return values; only other exceptions go through
		/// ProcessException and propagate. The lock is always taken here, so this must not run
		/// while the caller already holds it.
		/// </summary>
		private SocketException IsConnected()
		{
			Lock();

			try
			{
				PrepareOutgoingRequest();
				bool isUp = ___ddB8C.IsSocketConnected();
				if (!isUp)
				{
					LogTrace(LogLevel.Info, "Info", "Control connection closed.");
					SetDisconnected(DisconnectionReason.ConnectionReset);
					return new SocketException((int)SocketError.ConnectionReset);
				}

				// Background keep-alive, active only when `___ddA9C` is set. `___ddS9C` holds the
				// tick count at which an unanswered NOOP was sent, and is null when none is
				// pending.
				if (___ddA9C)
				{
					if (___ddS9C == null)
					{
						int keepAliveInterval = ___ddD8C.KeepAliveInterval;
						// A NOOP is sent only when the interval is positive, no reply bytes are
						// waiting, and more than KeepAliveInterval ms have passed since the last
						// response. It is written without waiting for the reply.
						if (keepAliveInterval > 0 && ___ddB8C.BytesAvailable == 0)
						{
							int delta = Environment.TickCount - ___ddB8C.LastResponseTime;
							if (delta > keepAliveInterval)
							{
								string cmd = "NOOP";
								LogCommand(cmd);
								WriteCommand(cmd);
								// Stamping `___ddT9C` as well defers the next TLS empty fragment,
								// because the NOOP already produced traffic.
								___ddS9C = ___ddT9C = Environment.TickCount;
							}
						}
					}
					else
					{
						FtpResponse response = null;
						if (___ddB8C.BytesAvailable > 0)
							response = ___ddB8C.ReceiveFtpResponse();
						if (response != null)
							___ddS9C = null;
						else
						{
							int delta = Environment.TickCount - ___ddS9C.Value;
							// With no reply yet, the connection is dropped once more than
							// `___ddE8C` ms have passed since the NOOP; a value of zero or less
							// disables this timeout.
							if (delta > ___ddE8C && ___ddE8C > 0)
							{
								LogTrace(LogLevel.Info, "Info", "Server is unresponsive, closing control connection.");
								SetDisconnected(DisconnectionReason.Exception);
								return new SocketException((int)SocketError.ConnectionReset);
							}
						}
					}
				}

				TlsSocket sslStream = ___ddB8C.TlsSocket;
				if (sslStream != null && !___ddD8C.SslDoNotInsertEmptyFragment)
				{
					// A null stamp becomes int.MaxValue, so the first check always sends a
					// fragment. After that, one is sent at most every 10000 ms.
					int timeSinceLastKeepAlive = ___ddT9C == null ?
						int.MaxValue :
						Environment.TickCount - ___ddT9C.Value;
					if (timeSinceLastKeepAlive > 10000)
					{
						// Sends a zero-length write on the TLS socket as keep-alive traffic that
						// carries no FTP command.
						sslStream.Send(new byte[0]);
						___ddT9C = Environment.TickCount;
					}
				}

				return null;
			}
			catch (TlsException ex)
			{
				// A closed TLS session is recorded as a connection reset; any other TLS error is
				// recorded as an exception. Both are returned as ConnectionReset.
				if (ex.Status == NetworkSessionExceptionStatus.ConnectionClosed)
				{
					LogTrace(LogLevel.Info, "Info", "TLS/SSL connection closed: ", ex);
					SetDisconnected(DisconnectionReason.ConnectionReset);
				}
				else
				{
					LogTrace(LogLevel.Info, "Info", "Error on TLS/SSL layer:", ex);
					SetDisconnected(DisconnectionReason.Exception);
				}

				return new SocketException((int)SocketError.ConnectionReset);
			}
			catch (SocketException ex)
			{
				LogTrace(LogLevel.Info, "Info", "Socket error:", ex);
				SetDisconnected(DisconnectionReason.Exception);
				return ex;
			}
			catch (Exception ex) { ProcessException(ex); throw; }
			finally { Unlock(); }
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/checkConnectionState/*'/>
		public void CheckConnectionState()
		{
			// Converts the result of IsConnected into an exception: ConnectionReset maps to
			// ConnectionClosed and every other socket error maps to SocketError. A healthy
			// connection returns silently.
			SocketException connectionState = IsConnected();
			if (connectionState == null) return;
			FtpExceptionStatus status;
			switch (connectionState.SocketErrorCode)
			{
				case SocketError.ConnectionReset:
					status = FtpExceptionStatus.ConnectionClosed;
					break;
				default:
					status = FtpExceptionStatus.SocketError;
					break;
			}
			throw new FtpException(connectionState, status);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getConnectionState/*'/>
		public FtpConnectionState GetConnectionState()
		{
			// When `___ddZ8C` is false the method reports "not connected" with error code 0 and
			// does not touch the socket; otherwise the native error code from IsConnected is
			// returned.
			if (___ddP5 == FtpState.Disposed) throw new ObjectDisposedException(___ddSMA);
			if (!___ddZ8C) return new FtpConnectionState(false, 0);

			SocketException error = IsConnected();
			if (error == null) return FtpConnectionState.Connected;
			return new FtpConnectionState(false, error.NativeErrorCode);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/flush/*'/>
		public FtpResponse Flush(int timeLimit)
		{
			// timeLimit is in milliseconds and is multiplied by 1000 because Socket.Poll takes
			// microseconds.
			if (timeLimit < 0) throw new ArgumentOutOfRangeException("timeLimit", timeLimit, "Timeout is out of range of valid values.");

			Lock();

			try
			{
				PrepareOutgoingRequest();
				ISocket ns = ___ddB8C.Socket;
				switch (___ddP5)
				{
					// In Ready state it polls for 1 microsecond and returns null at once if
					// nothing is waiting; Sending and Processing switch to Reading before waiting.
					case FtpState.Ready:
						bool isAvailable = ns.Poll(1, SocketSelectMode.Read);
						if (!isAvailable) return null;
						break;
					case FtpState.Sending:
					case FtpState.Processing:
						SetTransferState(FtpState.Reading);
						break;
					case FtpState.Reading:
						break;
					default:
						throw new InvalidOperationException(string.Format(
							"Cannot flush control connection because the Ftp object is {0}.",
							___ddP5.ToString().ToLower()));
				}

				// If no data arrives within timeLimit, the state is reset to Ready and null is
				// returned, abandoning the wait for a reply.
				if (___ddP5 != FtpState.Ready && !ns.Poll(timeLimit * 1000, SocketSelectMode.Read))
				{
					SetTransferState(FtpState.Ready);
					return null;
				}
				FtpResponse response = ReadSingleResponse(0);
				// A 1xx or 3xx reply is not final, so one more reply is read and returned.
				// Example: a 150 followed by 226 returns the 226.
				if (response.Group == 1 || response.Group == 3)
					return ReadSingleResponse(0);
				else
					return response;
			}
			catch (Exception ex) { ProcessException(ex); throw; }
			finally { Unlock(); }
		}

		/// <exclude />
		public override string ToString()
		{
			// Formats as the `___ddSMA` value followed by the instance id in parentheses.
			return string.Format("{0}({1})", ___ddSMA, InstanceId);
		}

		#region IFileTransferClient implementation

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/login2/*'/>
		[UnlockDisconnectedOperation]
		public string Login(string userName, string password)
		{
			return Login(userName, password, null);
		}

		///<exclude/>
		void IFileTransferClient.Login(string userName, string password)
		{
			// The interface login discards the string the public Login returns.
			Login(userName, password, null);
		}

		///<exclude/>
		Task IFileTransferClient.LoginAsync(string userName, string password, Object state)
		{
			return LoginAsync(userName, password, state);
		}

		///<exclude/>
		FileItem IFileTransferClient.GetInfo(string remotePath, bool failIfNotFound)
		{
			return GetItemInfo(remotePath, failIfNotFound);
		}

		///<exclude/>
		Task<FileItem> IFileTransferClient.GetInfoAsync(string remotePath, bool failIfNotFound, Object state)
		{
			// The async interface members forward to the FTP-specific async methods; DeriveConvert
			// adapts the task result from the FTP collection or item type to the interface type.
			return GetItemInfoAsync(remotePath, failIfNotFound, state).
				DeriveConvert<FileItem, FtpItem>();
		}

		///<exclude/>
		FileItemCollection IFileTransferClient.List()
		{
			return GetList();
		}

		///<exclude/>
		Task<FileItemCollection> IFileTransferClient.GetListAsync(string arguments, Object state)
		{
			return GetListAsync(arguments, state).
				DeriveConvert<FileItemCollection, FtpItemCollection>();
		}

		///<exclude/>
		Task<FileItemCollection> IFileTransferClient.GetListAsync(Object state)
		{
			return GetListAsync(state).
				DeriveConvert<FileItemCollection, FtpItemCollection>();
		}

		///<exclude/>
		FileItemCollection IFileTransferClient.List(string arguments)
		{
			return GetList(arguments);
		}

		///<exclude/>
		FileItemCollection IFileTransferClient.Search(string remotePath)
		{
			return GetItems(remotePath);
		}

		///<exclude/>
		FileItemCollection IFileTransferClient.Search(string remotePath, SearchMode traversalMode)
		{
			return GetItems(remotePath, traversalMode);
		}

		///<exclude/>
		Task<FileItemCollection> IFileTransferClient.GetItemsAsync(string remotePath,
			SearchMode traversalMode, Object state)
		{
			Task<FtpItemCollection> t = GetItemsAsync(remotePath, traversalMode, state);
			return t.DeriveConvert<FileItemCollection, FtpItemCollection>();
		}

		///<exclude/>
		FileItemCollection IFileTransferClient.Search(TransferFileList set)
		{
			return GetItems(set);
		}

		///<exclude/>
		Task<FileItemCollection> IFileTransferClient.GetItemsAsync(TransferFileList set, Object state)
		{
			Task<FtpItemCollection> t = GetItemsAsync(set, state);
			return t.DeriveConvert<FileItemCollection, FtpItemCollection>();
		}

		///<exclude/>
		void IFileTransferClient.Disconnect()
		{
			Disconnect();
		}

		///<exclude/>
		Task IFileTransferClient.DisconnectAsync(Object state)
		{
			return DisconnectAsync(state);
		}

		#endregion

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/putUniqueFile1/*'/>
		[UnlockDisconnectedOperation]
		public string PutUniqueFile(Stream sourceStream)
		{
			ValidateTransfer(sourceStream, 0L);
			// STOU is sent with no remote name, so the server chooses one; the name comes back
			// from the FileName of PutFile's result. A length of -1 uploads the stream to its end.
			return PutFile("STOU", null, sourceStream, 0, -1,
				MakeReportRecipient(TransferAction.Uploading, null, sourceStream))
				.FileName;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/putUniqueFile2/*'/>
		[UnlockDisconnectedOperation]
		public string PutUniqueFile(string localPath)
		{
			ValidateLocalPath(localPath, 0, 0);
			// Same unique-name upload from a local file, starting at local and remote offset 0.
			return PutFile("STOU", null, localPath, 0, 0, -1,
				MakeReportRecipient(TransferAction.Uploading, null, localPath))
				.FileName;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getDownloadStream1/*'/>
		public Stream GetDownloadStream(string remotePath)
		{
			// Both stream factories start at the beginning of the remote file.
			return GetDownloadStream(remotePath, SeekOrigin.Begin, 0L);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getUploadStream1/*'/>
		public Stream GetUploadStream(string remotePath)
		{
			return GetUploadStream(remotePath, SeekOrigin.Begin, 0L);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/keepAlive/*'/>
		[UnlockDisconnectedOperation]
		public void KeepAlive()
		{
			// Unlike the background keep-alive in IsConnected, this NOOP waits for and reads the
			// server's reply.
			SendNoOperation();
		}

		private void SendNoOperation()
		{
			SendCommandAndReadResponse("NOOP");
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getRawList1/*'/>
		[UnlockDisconnectedOperation]
		public string[] GetRawList()
		{
			// Lists use the List listing type and name lists use NameList; a null argument sends
			// the listing command without arguments.
			return GetRawList(null, FtpListingType.List);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getRawList2/*'/>
		[UnlockDisconnectedOperation]
		public string[] GetRawList(string arguments)
		{
			return GetRawList(arguments, FtpListingType.List);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getNameList1/*'/>
		[UnlockDisconnectedOperation]
		public string[] GetNameList(string arguments)
		{
			return GetRawList(arguments, FtpListingType.NameList);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getNameList2/*'/>
		[UnlockDisconnectedOperation]
		public string[] GetNameList()
		{
			return GetRawList(null, FtpListingType.NameList);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getSystemName/*'/>
		[UnlockDisconnectedOperation]
		public string GetSystemName()
		{
			return QuerySystemName();
		}

		private string QuerySystemName()
		{
			// Sends SYST and extracts the system name from the raw reply.
			string response = SendCommandAndReadResponse("SYST").Raw;
			return FtpClientHelper.GetSystemName(response);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/site/*'/>
		[UnlockDisconnectedOperation]
		public string Site(string command)
		{
			if (command == null) throw new ArgumentNullException("command");
			if (command.Length == 0) throw new ArgumentException("Command has zero length.", "command");
			return SendSiteCommand(command);
		}

		private string SendSiteCommand(string command)
		{
			// The text is appended after "SITE " unchanged, and the whole raw reply is returned.
			return SendCommandAndReadResponse("SITE " + command).Raw;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/deleteFile/*'/>
		[UnlockDisconnectedOperation]
		public void DeleteFile(string remotePath)
		{
			ValidateRemotePath(remotePath);
			// The transfer method is chosen per path by ShouldUsePassiveTransferMode before DELE
			// is sent.
			DeleteFile(remotePath, ShouldUsePassiveTransferMode(remotePath));
		}

		internal void DeleteFile(string remotePath, FtpTransferMethod transferMode)
		{
			SendCommandAndReadResponse("DELE " + remotePath, transferMode);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/delete/*'/>
		[UnlockDisconnectedOperation]
		public void Delete(string remotePath, SearchMode traversalMode)
		{
			ValidateRemotePath(remotePath);
			ArgumentValidator.ValidateTraversalMode(traversalMode, "traversalMode");
			// Wildcard use in the path is validated against whether the server supports wildcards.
			PathValidator.ValidateRemotePath(remotePath, traversalMode, SupportsWildcards(), "remotePath");

			LogTrace(LogLevel.Internal, "Batch",
				"Calling Delete(string = '{0}', TraversalMode = '{1}').",
				remotePath, traversalMode);

			PerformWildcardMultipleDeletion(new FtpFileSet(
				remotePath, traversalMode, TransferAction.Deleting, false));
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/delete2/*'/>
		[UnlockDisconnectedOperation]
		public void Delete(TransferFileList set)
		{
			if (set == null) throw new ArgumentNullException("set", "Set cannot be null.");

			LogTrace(LogLevel.Internal, "Batch",
				"Calling Delete(FileSet = '{0}').", set.BasePath);

			PerformWildcardMultipleDeletion(new FtpFileSet(set));
		}

		/// <summary>
		/// Holds the lock for the whole enumeration, so every delete in the set runs as one locked
		/// operation. The async state from `___ddU8C` is passed on when it is set. Items are
		/// deleted with OverwriteMode.ThrowException.
		/// </summary>
		private void PerformWildcardMultipleDeletion(FtpFileSet set)
		{
			Lock();

			try
			{
				PrepareOutgoingRequest();
				FtpFileSetEnumerator setIterator = new FtpFileSetEnumerator(this,
					___ddU8C == null ? null : ((IAsyncResult)___ddU8C).AsyncState);
				setIterator.PerformEnumeration(TransferAction.Deleting, set, null,
					FileCopyType.Copy, FileModeMode.None, Settings.MultiFileLinkMode,
					OverwriteMode.ThrowException);
			}
			catch (Exception ex) { ProcessException(ex); throw; }
			finally { Unlock(); }
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/changeDirectory2/*'/>
		[UnlockDisconnectedOperation]
		public void ChangeDirectory(string remotePath)
		{
			if (remotePath == null)
				throw new ArgumentNullException("remotePath", "Path cannot be null.");
			// Characters found in `___ddCAD` are rejected before anything is sent.
			if (remotePath.IndexOfAny(___ddCAD) >= 0)
				throw new ArgumentException("Illegal characters in path.", "remotePath");
			ChangeDirectory(remotePath, false);
		}

		/// <summary>
		/// An empty path sends a bare CWD, ".." becomes CDUP, and "." returns without contacting
		/// the server. This internal overload does not check for null, so callers must pass a
		/// non-null path.
		/// </summary>
		internal void ChangeDirectory(string remotePath, bool isNestedCall)
		{
			if (remotePath.Length == 0)
				SendCommandAndReadResponse("CWD", isNestedCall);
			else if (remotePath == ".")
				return;
			else if (remotePath == "..")
				SendCommandAndReadResponse("CDUP", isNestedCall);
			else
				SendCommandAndReadResponse("CWD " + remotePath, isNestedCall);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/deleteDirectory/*'/>
		[UnlockDisconnectedOperation]
		public void DeleteDirectory(string remotePath)
		{
			ValidateRemotePath(remotePath);
			DeleteDirectory(remotePath, ShouldUsePassiveTransferMode(remotePath));
		}

		/// <summary>
		/// RMD is sent with the transfer method chosen for this path.
		/// </summary>
		internal void DeleteDirectory(string remotePath, FtpTransferMethod transferMode)
		{
			SendCommandAndReadResponse("RMD " + remotePath, transferMode);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getCurrentDirectory/*'/>
		[UnlockDisconnectedOperation]
		public string GetCurrentDirectory()
		{
			FtpResponse response = SendCommandAndReadResponse("PWD");
			// A 230 reply to PWD is returned as an empty string rather than parsed.
			if (response.Code == 230) return "";

			string dir = FtpClientHelper.GetPwdResult(response.Raw);
			// A reply with no path that can be extracted is reported as ServerProtocolViolation.
			if (dir == null)
				throw new FtpException(
					string.Format("Unable to parse server response to {0} command.",
					"PWD"),
					FtpExceptionStatus.ServerProtocolViolation);
			return dir;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getFileDateTime1/*'/>
		[UnlockDisconnectedOperation]
		public DateTime GetFileDateTime(string remotePath)
		{
			ValidateRemotePath(remotePath);
			return GetFileDateTime(remotePath, false);
		}

		private DateTime GetFileDateTime(string remotePath, bool isNestedCall)
		{
			// Uses MLST when `___ddAFD` is set, unless settings force MDTM; the same condition
			// selects the parser below. The try covers only parsing; the command is sent before
			// it.
			bool useMlsd = ___ddAFD && !___ddD8C.ForceMdtmForGetFileDateTime;
			string cmd = (useMlsd ? "MLST " : "MDTM ") + FormatPath(remotePath);
			FtpResponse response = SendCommandAndReadResponse(cmd, isNestedCall);
			try
			{
				if (useMlsd)
					return ParseMlstResponse(response);
				else
					return FtpClientHelper.ParseMdtmResponse(response.Raw);
			}
			catch (Exception ex) { ProcessException(ex); throw; }
		}

		/// <summary>
		/// Settings may replace the default STOR with another upload command; APPE and STOU callers
		/// bypass this.
		/// </summary>
		internal string GetUploadCommand()
		{
			if (___ddD8C.UploadCommand == null)
				return "STOR";
			else
				return (___ddD8C.UploadCommand);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/uploadFile1/*'/>
		[UnlockDisconnectedOperation]
		public long UploadFile(Stream sourceStream, string remotePath)
		{
			ValidateTransfer(sourceStream, 0L);
			ValidateRemotePath(remotePath);
			// Uploads return the Length from PutFile's result. Offset 0 and length -1 upload the
			// whole stream.
			return PutFile(this.GetUploadCommand(), remotePath, sourceStream, 0, -1,
				MakeReportRecipient(TransferAction.Uploading, remotePath, sourceStream))
				.Length;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/uploadFile2/*'/>
		[UnlockDisconnectedOperation]
		public long UploadFile(string localPath, string remotePath)
		{
			ValidateLocalPath(localPath, 0, 0);
			ValidateRemotePath(remotePath);
			return PutFile(this.GetUploadCommand(), remotePath, localPath, 0, 0, -1,
				MakeReportRecipient(TransferAction.Uploading, remotePath, localPath))
				.Length;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/uploadFile3/*'/>
		[UnlockDisconnectedOperation]
		public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
		{
			ValidateTransfer(sourceStream, length);
			ValidateRemotePath(remotePath, remoteOffset);
			return PutFile(this.GetUploadCommand(), remotePath, sourceStream, remoteOffset, length,
				MakeReportRecipient(TransferAction.Uploading, remotePath, sourceStream))
				.Length;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/uploadFile4/*'/>
		[UnlockDisconnectedOperation]
		public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length)
		{
			ValidateLocalPath(localPath, localOffset, length);
			ValidateRemotePath(remotePath, remoteOffset);
			// PutFile takes remoteOffset before localOffset, which is the reverse of this method's
			// parameter order.
			return PutFile(this.GetUploadCommand(), remotePath, localPath, remoteOffset, localOffset, length,
				MakeReportRecipient(TransferAction.Uploading, remotePath, localPath))
				.Length;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/appendFile1/*'/>
		[UnlockDisconnectedOperation(IsAppend = true)]
		public long AppendFile(Stream sourceStream, string remotePath)
		{
			ValidateTransfer(sourceStream, 0L);
			ValidateRemotePath(remotePath);
			// Appends always pass remote offset 0; only the local side can be offset.
			return PutFile("APPE", remotePath, sourceStream, 0, -1,
				MakeReportRecipient(TransferAction.Uploading, remotePath, sourceStream))
				.Length;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/appendFile2/*'/>
		[UnlockDisconnectedOperation(IsAppend = true)]
		public long AppendFile(string localPath, string remotePath)
		{
			// This overload validates the local path without offset or length arguments.
			ValidateLocalPath(localPath);
			ValidateRemotePath(remotePath);
			return PutFile("APPE", remotePath, localPath, 0, 0, -1,
				MakeReportRecipient(TransferAction.Uploading, remotePath, localPath))
				.Length;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/appendFile3/*'/>
		[UnlockDisconnectedOperation]
		public long AppendFile(Stream sourceStream, string remotePath, long length)
		{
			ValidateTransfer(sourceStream, length);
			ValidateRemotePath(remotePath);
			return PutFile("APPE", remotePath, sourceStream, 0, length,
				MakeReportRecipient(TransferAction.Uploading, remotePath, sourceStream))
				.Length;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/appendFile4/*'/>
		[UnlockDisconnectedOperation]
		public long AppendFile(string localPath, string remotePath, long localOffset, long length)
		{
			ValidateLocalPath(localPath, localOffset, length);
			ValidateRemotePath(remotePath);
			return PutFile("APPE", remotePath, localPath, 0, localOffset, length,
				MakeReportRecipient(TransferAction.Uploading, remotePath, localPath))
				.Length;
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/downloadFile1/*'/>
		[UnlockDisconnectedOperation]
		public long DownloadFile(string remotePath, Stream outputStream)
		{
			// Downloads start at offset 0 of the remote file.
			return DownloadFile(remotePath, outputStream, 0);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/downloadFile2/*'/>
		[UnlockDisconnectedOperation]
		public long DownloadFile(string remotePath, string localPath)
		{
			return DownloadFile(remotePath, localPath, 0, 0);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getSupportedChecksumTypes/*'/>
		public FtpChecksumType[] GetSupportedChecksumTypes()
		{
			ArrayList result;

			// Synchronizes on `___ddSV` rather than calling Lock. Checksum bits are tested in
			// `___ddD9C` alone, whereas SendFileChecksumQuery requires them in `___ddJ8C` too. The
			// result lists supported types in the order Crc, MD5, SHA1.
			lock (___ddSV)
			{
				if (!___ddZ8C)
					throw new InvalidOperationException("Not logged on.");

				result = new ArrayList();
				if ((___ddD9C & FtpExtensions.CrcChecksum) != 0)
					result.Add(FtpChecksumType.Crc);
				if ((___ddD9C & FtpExtensions.MD5Hash) != 0)
					result.Add(FtpChecksumType.MD5);
				if ((___ddD9C & FtpExtensions.SHA1Hash) != 0)
					result.Add(FtpChecksumType.SHA1);
				return (FtpChecksumType[])result.ToArray(typeof(FtpChecksumType));
			}
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getRemoteChecksum1/*'/>
		[UnlockDisconnectedOperation]
		public string GetRemoteChecksum(FtpChecksumType type, string remotePath)
		{
			return GetRemoteChecksum(type, remotePath, 0, -1);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/getRemoteChecksum2/*'/>
		[UnlockDisconnectedOperation]
		public string GetRemoteChecksum(FtpChecksumType type, string remotePath, int offset, long count)
		{
			// Offset must be non-negative and count at least -1, where -1 means to the end of the
			// file. A positive offset requires an explicit count of 0 or more. Example: offset 10
			// with count -1 is rejected.
			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values.");
			if (count < -1)
				throw new ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");
			if (offset > 0 && count < 0)
				throw new ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");
			ChecksumTypeValidator.Validate(type, "type");
			ValidateRemotePath(remotePath);
			return SendFileChecksumQuery(type, remotePath, offset, count, true);
		}

		/// <summary>
		/// Lazily computes Path.GetInvalidPathChars on first access and reuses the same array
		/// afterwards.
		/// </summary>
		internal static char[] IllegalCharacters
		{
			get
			{
				if (___ddDAD == null)
					___ddDAD = Path.GetInvalidPathChars();
				return ___ddDAD;
			}
		}

		private static string GetLocalFileChecksum(FtpChecksumType type,
			string path, int offset, long count)
		{
			// Opens the file read-only with FileShare.Read, seeks only when offset is positive,
			// and always closes the file in the finally block.
			FileStream localFile = FileHelper.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read, HandleFileOpen);
			try
			{
				if (offset > 0) localFile.Seek(offset, SeekOrigin.Begin);
				return GetLocalFileChecksum(type, localFile, count);
			}
			finally
			{
				localFile.Close();
			}
		}

		/// <summary>
		/// Reads at most count bytes (all of them when count is -1) in 4096-byte blocks, and
		/// returns the digest as lower-case hex. Example: count 5000 reads 4096, then 904; the next
		/// read asks for 0 bytes, gets 0, and finalizes. A stream that ends early finalizes over
		/// the bytes actually read.
		/// </summary>
		private static string GetLocalFileChecksum(FtpChecksumType type, Stream localFile, long count)
		{
			Crc32 crc32 = null;
			IHashingAlgorithm hashAlg = null;

			switch (type)
			{
				case FtpChecksumType.Crc:
					crc32 = new Crc32();
					break;
				case FtpChecksumType.MD5:
					hashAlg = new HashingAlgorithm(HashingAlgorithmId.MD5).CreateProvider();
					break;
				case FtpChecksumType.SHA1:
					hashAlg = new HashingAlgorithm(HashingAlgorithmId.SHA1).CreateProvider();
					break;
				default:
					throw new ArgumentOutOfRangeException("type", type, "Argument is out of range of valid values.");
			}

			byte[] buffer = new byte[4096];
			while (true)
			{
				int bytesToRead;
				if (count > -1)
					bytesToRead = (int)Math.Min(count, buffer.Length);
				else
					bytesToRead = buffer.Length;

				int bytesRead = localFile.Read(buffer, 0, bytesToRead);
				if (count > -1) count -= bytesRead;

				if (type == FtpChecksumType.Crc)
				{
					if (bytesRead == 0)
					{
						// The CRC value is packed most significant byte first. Example: 0x1A2B3C4D
						// becomes bytes 1A 2B 3C 4D and the string "1a2b3c4d".
						byte[] checksum = new byte[4];
						checksum[3] = (byte)((crc32.BitValue) & 0xFF);
						checksum[2] = (byte)((crc32.BitValue >> 8) & 0xFF);
						checksum[1] = (byte)((crc32.BitValue >> 16) & 0xFF);
						checksum[0] = (byte)((crc32.BitValue >> 24) & 0xFF);
						// The buffer variable is reused to hold the final digest bytes that the
						// hex loop below formats.
						buffer = checksum;
						break;
					}
					else
						crc32.Transform(buffer, 0, bytesRead);
				}
				else
				{
					if (bytesRead == 0)
					{
						buffer = hashAlg.GetHash();
						break;
					}
					else
						hashAlg.Transform(buffer, 0, bytesRead);
				}
			}

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Two lower-case hex digits per byte, matching the lower-cased server description from
			// SendFileChecksumQuery.
			for (int i = 0; i < buffer.Length; i++)
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:x2}", buffer[i]);
			return sb.ToString();
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/calculateLocalChecksum1/*'/>
		[UnlockDisconnectedOperation]
		public static string CalculateLocalChecksum(FtpChecksumType type, string localPath)
		{
			// Static, so no connection is needed. Offset 0 and count -1 checksum the whole file;
			// the other overload checksums length bytes starting at localOffset.
			ValidateLocalPath(localPath, 0, 0);
			return GetLocalFileChecksum(type, localPath, 0, -1);
		}

		/// <include file='ApiDoc.xml' path='api/type[@name="Ftp"]/calculateLocalChecksum2/*'/>
		[UnlockDisconnectedOperation]
		public static string CalculateLocalChecksum(FtpChecksumType type,
			string localPath, int localOffset, long length)
		{
			ValidateLocalPath(localPath, localOffset, length);
			return GetLocalFileChecksum(type, localPath, localOffset, length);
		}
	}
}
