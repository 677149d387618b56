using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	/// <summary>
	/// The data connection of a transfer: the commands that set it up (TYPE, MODE, PROT, PASV/EPSV
	/// or PORT/EPRT, REST) and the streams that carry the data.
	/// </summary>
	public partial class Ftp
	{
		private bool protectedTransfer;

		private void SetTransferMode(FtpTransferMode mode)
		{
			string command;
			switch (mode)
			{
				case FtpTransferMode.Block: command = "MODE B"; break;
				case FtpTransferMode.Zlib: command = "MODE Z"; break;
				default: command = "MODE S"; break;
			}
			WriteCommand(command);
			ReadResponse(2);
			activeTransferMode = mode;
		}

		/// <summary>PROT P (with PBSZ 0 first) or PROT C on a secured control connection.</summary>
		private void SetProtectedTransfer(bool secure)
		{
			if (secure == protectedTransfer)
				return;
			if (secure)
			{
				WriteCommand("PBSZ 0");
				ReadResponse(2);
			}
			WriteCommand(secure ? "PROT P" : "PROT C");
			ReadResponse(2);
			protectedTransfer = secure;
		}

		private void UpdateDataChannelSecurity(bool secure)
		{
			protectedTransfer = secure && protectedTransfer;
		}

		/// <summary>PASV, or EPSV on an IPv6 control connection.</summary>
		private string GetPassiveCommand(out IPEndPoint controlEndPoint, out bool extended)
		{
			controlEndPoint = controlChannel.RemoteEndPoint as IPEndPoint;
			extended = controlEndPoint != null && controlEndPoint.AddressFamily == AddressFamily.InterNetworkV6;
			return extended ? "EPSV" : "PASV";
		}

		private void SendAbort()
		{
			controlChannel.SendAbort(!activeSettings.DoNotSendSignals);
		}

		/// <summary>
		/// Opens the data connection of command (RETR, STOR, LIST, …) on connection: passive or
		/// active, REST when restarting, the command and its preliminary reply, then TLS when the
		/// transfers are secured.
		/// </summary>
		private void OpenDataConnection(string command, bool isListing, FtpDataConnection connection, CommandCompletion completion, long restartOffset, FtpTransferState newTransferState)
		{
			SetTransferType(isListing ? FtpTransferType.Ascii : transferType);
			FtpTransferMode mode = isListing ? FtpTransferMode.Stream : transferMode;
			if (activeTransferMode != mode)
				SetTransferMode(mode);
			if (isSecured)
				SetProtectedTransfer(dataChannelSecured);

			ConnectionMode connectionMode = passive ? ConnectionMode.Passive : ConnectionMode.Active;
			bool reused = connection.PrepareSocket(activeTransferMode, socketFactory, connectionMode);
			if (!reused && connectionMode == ConnectionMode.Passive)
			{
				IPEndPoint controlEndPoint;
				bool extended;
				string passiveCommand = GetPassiveCommand(out controlEndPoint, out extended);
				WriteCommand(passiveCommand);
				FtpResponse passiveResponse = ReadResponse(2);
				IPEndPoint endPoint = FtpResponseParser.ParsePassiveEndPoint(controlChannel.RemoteEndPoint, passiveCommand, passiveResponse.Raw);
				connection.Connect(endPoint);
			}
			else if (!reused)
			{
				EndPoint local = connection.Listen(controlChannel.RawSocket);
				IPEndPoint localIp = local as IPEndPoint;
				if (dataAddress != null && localIp != null)
					local = new IPEndPoint(dataAddress, localIp.Port);
				WriteCommand(FtpResponseParser.GetPortCommand(local, localIp != null && localIp.AddressFamily == AddressFamily.InterNetworkV6));
				ReadResponse(2);
			}

			if (restartOffset > 0)
			{
				WriteCommand("REST " + restartOffset.ToString(System.Globalization.CultureInfo.InvariantCulture));
				ReadResponse(3);
			}

			IAsyncResult accept = null;
			if (!reused && connectionMode == ConnectionMode.Active)
				accept = connection.StartAccept();
			WriteCommand(command);
			FtpResponse response = ReadResponse(0);
			if (response.Group != 1 && response.Group != 2)
			{
				if (accept != null)
					connection.FinishAccept(accept, true);
				else
					connection.CloseConnection(CloseReason.ByError);
				throw new FtpException(response);
			}
			if (response.Group == 2)
				connection.SetResponse(response);
			if (accept != null)
			{
				int start = Environment.TickCount;
				while (!accept.IsCompleted)
				{
					ThrowIfAborted();
					if (timeout > 0 && Environment.TickCount - start > timeout)
					{
						connection.FinishAccept(accept, true);
						throw new FtpException("Timeout exceeded while waiting for the data connection.", FtpExceptionStatus.Timeout);
					}
					System.Threading.Thread.Sleep(1);
				}
				connection.FinishAccept(accept, false);
			}
			if (isSecured && dataChannelSecured && !reused)
				connection.UpgradeToTls(activeTlsParameters, reusedTlsSession, newTransferState, activeSettings.SslReuseSessions);
			transferState = newTransferState;
			SetState(FtpState.Processing);
		}

		/// <summary>The final reply of a transfer, read when its data stream closes.</summary>
		internal FtpResponse FinishTransfer(FtpDataConnection connection, bool locking)
		{
			try
			{
				FtpResponse response = connection.Response;
				if (response == null && isConnected)
				{
					response = ReadResponse(0);
					connection.SetResponse(response);
				}
				transferState = FtpTransferState.None;
				if (response != null && response.Group != 2)
					throw new FtpException(response);
				return response;
			}
			finally
			{
				if (locking)
					LeaveOperation();
			}
		}

		private Stream GetDownloadStreamCore(string remotePath, SeekOrigin origin, long offset)
		{
			EnterOperation();
			try
			{
				EnsureConnected();
				long restart = origin == SeekOrigin.End ? Math.Max(0L, GetFileSizeCore(remotePath) - offset) : offset;
				string command = "RETR " + remotePath;
				dataConnection = new FtpDownloadStream(true, this, dataConnection, command, restart);
				OpenDataConnection(command, false, dataConnection, CreateTransferCompletion(FileTransferType.Download, remotePath, null), restart, FtpTransferState.Downloading);
				return dataConnection;
			}
			catch (Exception ex)
			{
				ResetState(ex);
				throw;
			}
		}

		private Stream GetUploadStreamCore(string remotePath, SeekOrigin origin, long offset)
		{
			EnterOperation();
			try
			{
				EnsureConnected();
				long restart = origin == SeekOrigin.End ? Math.Max(0L, GetFileSizeCore(remotePath) - offset) : offset;
				string command = (restart > 0 ? "STOR " : GetUploadCommand() + " ") + remotePath;
				dataConnection = new FtpUploadStream(true, this, dataConnection, command, restart, remotePath);
				OpenDataConnection(command, false, dataConnection, CreateTransferCompletion(FileTransferType.Upload, remotePath, null), restart, FtpTransferState.Uploading);
				return dataConnection;
			}
			catch (Exception ex)
			{
				ResetState(ex);
				throw;
			}
		}

		public Stream GetDownloadStream(string remotePath, SeekOrigin origin, long offset)
		{
			ValidateRemotePath(remotePath);
			ValidateSeekArguments(origin, offset);
			return GetDownloadStreamCore(remotePath, origin, offset);
		}

		public Stream GetUploadStream(string remotePath, SeekOrigin origin, long offset)
		{
			ValidateRemotePath(remotePath);
			ValidateSeekArguments(origin, offset);
			return GetUploadStreamCore(remotePath, origin, offset);
		}
	}

	/// <summary>
	/// Sends an upload over the data connection (stream mode: the bytes as they are; block mode:
	/// 3-byte headers, an end-of-file block at the close). Closing it reads the final reply.
	/// </summary>
	internal class FtpUploadStream : FtpDataConnection
	{
		private readonly bool locking;
		private bool finished;

		public FtpUploadStream(bool locking, Ftp control, FtpDataConnection previous, string command, long restartOffset, string remotePath)
			: base(true, control, previous, command, restartOffset, remotePath)
		{
			this.locking = locking;
		}

		public override bool CanWrite
		{
			get { return !isClosed; }
		}

		public override void Write(byte[] data, int offset, int count)
		{
			if (transferMode == FtpTransferMode.Block)
			{
				while (count > 0)
				{
					int chunk = Math.Min(count, BufferSize);
					buffer[0] = 0;
					buffer[1] = (byte)(chunk >> 8);
					buffer[2] = (byte)chunk;
					Buffer.BlockCopy(data, offset, buffer, 3, chunk);
					SendAll(buffer, 0, chunk + 3);
					offset += chunk;
					count -= chunk;
				}
			}
			else
			{
				SendAll(data, offset, count);
			}
			lastActivityTicks = Environment.TickCount;
		}

		private void SendAll(byte[] data, int offset, int count)
		{
			while (count > 0)
			{
				control.ThrowIfAborted();
				int sent = secureSocket != null ? secureSocket.Send(data, offset, count, SocketFlags.None) : socket.Send(data, offset, count, SocketFlags.None);
				offset += sent;
				count -= sent;
				transferredBytes += sent;
			}
		}

		protected override void OnDispose()
		{
			if (finished)
				return;
			finished = true;
			if (transferMode == FtpTransferMode.Block && socket != null)
			{
				buffer[0] = 0x40;
				buffer[1] = 0;
				buffer[2] = 0;
				SendAll(buffer, 0, 3);
			}
			else
			{
				CloseConnection(CloseReason.Unspecified);
			}
			control.FinishTransfer(this, locking);
		}
	}

	/// <summary>
	/// Receives a download or listing over the data connection; Read returns 0 at its end.
	/// Closing it reads the final reply.
	/// </summary>
	internal class FtpDownloadStream : FtpDataConnection
	{
		private readonly bool locking;
		private bool finished;
		private bool endOfData;
		private int blockRemaining;
		private bool lastBlock;

		public FtpDownloadStream(bool locking, Ftp control, FtpDataConnection previous, string command, long restartOffset)
			: base(false, control, previous, command, restartOffset, null)
		{
			this.locking = locking;
		}

		public override bool CanRead
		{
			get { return !isClosed; }
		}

		public override int Read(byte[] data, int offset, int count)
		{
			if (endOfData || count == 0)
				return 0;
			if (transferMode == FtpTransferMode.Block)
			{
				while (blockRemaining == 0)
				{
					if (lastBlock)
					{
						endOfData = true;
						return 0;
					}
					byte[] header = new byte[3];
					int got = 0;
					while (got < 3)
					{
						int n = Receive(header, got, 3 - got);
						if (n == 0)
							throw new FtpException("Data connection closed in the middle of a block.", FtpExceptionStatus.ConnectionClosed);
						got += n;
					}
					blockRemaining = (header[1] << 8) | header[2];
					lastBlock = (header[0] & 0x40) != 0;
				}
				int read = Receive(data, offset, Math.Min(count, blockRemaining));
				blockRemaining -= read;
				transferredBytes += read;
				return read;
			}
			int received = Receive(data, offset, count);
			if (received == 0)
				endOfData = true;
			transferredBytes += received;
			return received;
		}

		private int Receive(byte[] data, int offset, int count)
		{
			control.ThrowIfAborted();
			int received = secureSocket != null ? secureSocket.Receive(data, offset, count, SocketFlags.None) : socket.Receive(data, offset, count, SocketFlags.None);
			lastActivityTicks = Environment.TickCount;
			return received;
		}

		protected override void OnDispose()
		{
			if (finished)
				return;
			finished = true;
			if (transferMode != FtpTransferMode.Block || !endOfData)
				CloseConnection(CloseReason.Unspecified);
			control.FinishTransfer(this, locking);
		}
	}
}
