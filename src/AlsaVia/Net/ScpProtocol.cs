/*
 * Carries the SCP control protocol over an SshChannel for one Scp session. Send writes commands
 * and RecvCommand parses one incoming message. Upload announces and streams a local file, and
 * Download copies the data that follows a received create-file command. Parsing reads ahead into a
 * 2048-byte buffer, so Receive must drain that buffer before reading the channel. Upload and
 * Download each end with an exchange of success bytes.
 */
using System;
using System.Text;

namespace AlsaVia.Net
{
	internal class ScpProtocol
	{
		/// <summary>
		/// Receive/Send protocol buffer size.
		/// </summary>
		private const int FProtocolBufferSize = 2048;

		private readonly Scp fScp;
		private readonly SshChannel fChannel;
		private ScpCallback fCallback;
		/// <summary>
		/// Bytes read from the channel but not yet consumed; fLength counts them, and they are
		/// always packed at the start of the buffer.
		/// </summary>
		private readonly byte[] fBuffer;
		private int fLength;

		public ScpProtocol(Scp scp, SshChannel channel, ScpCallback callback)
		{
			this.fScp = scp;
			this.fChannel = channel;
			this.fCallback = callback;
			this.fBuffer = new byte[ScpProtocol.FProtocolBufferSize];
		}

		private void Send(byte[] rgBuf, int iBuf, int cb)
		{
			this.fChannel.Send(rgBuf, iBuf, cb);
		}

		private int Receive(byte[] rgBuf, int iBuf, int cb)
		{
			this.fScp.CheckIfConnected();

			// Buffered bytes are served first and the rest shifted to the front; only an empty
			// buffer reads the channel, so a call may return fewer bytes than asked.
			int read = Math.Min(this.fLength, cb);
			if (read > 0) {
				Array.Copy(this.fBuffer, 0, rgBuf, iBuf, read);
				this.fLength -= read;

				Array.Copy(this.fBuffer, read, this.fBuffer, 0, this.fLength);
				return read;
			}

			read = this.fChannel.Receive(rgBuf, iBuf, cb);
			return read;
		}

		private string ReadString(char stopChar)
		{
			int start = 0;

			while (true) {
				// Scanning resumes at start, so bytes already checked are skipped. Example: with
				// "0644 12 a.txt\n" buffered, ReadString(' ') returns "0644" and leaves "12
				// a.txt\n".
				for (int i = start; i < this.fLength; ++i) {
					if (this.fBuffer[i] == stopChar) {
						string result = this.fScp.Encoding.GetString(this.fBuffer, 0, i);

						++i; // Strip last stopChar since we already test for it
						this.fLength -= i;
						Array.Copy(this.fBuffer, i, this.fBuffer, 0, this.fLength); // Move relaining data to start of buffer

						return result;
					}
				}

				start = this.fLength;
				int space = this.fBuffer.Length - this.fLength;
				// A field that does not fit in the 2048-byte buffer can never end, so it is
				// rejected.
				if (space == 0)
					throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);

				int read = this.fChannel.Receive(this.fBuffer, this.fLength, space);
				if (read == 0)
					throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
				this.fLength += read;
			}
		}

		public void Send(ScpCommand command)
		{
			this.fScp.CheckIfConnected();

			byte[] buf;

			switch (command.Command) {
				case ScpCommandType.SetSuccess:
				case ScpCommandType.SetWarning:
				case ScpCommandType.SetFatalError:
					// Status replies are one raw byte with no newline; the other types go as text
					// lines.
					this.Send(new byte[] {(byte) command.Command}, 0, 1);
					this.fScp.WriteToTrace(AlsaVia.LogLevel.Debug, "Command", ScpCommand.DescribeStatus(command.Command));
					break;
				case ScpCommandType.CreateFile:
				case ScpCommandType.CreateDirectory:
				case ScpCommandType.FinishDirectory:
				case ScpCommandType.SetTime:
					buf = command.GetBytes(this.fScp.Encoding);
					this.Send(buf, 0, buf.Length);
					this.fScp.WriteToTrace(AlsaVia.LogLevel.Debug, "Command", command.ToString());
					break;
				default:
					throw new InvalidOperationException("Invalid command.");
			}
		}

		internal ScpCommand RecvCommand()
		{
			return this.RecvCommand(false);
		}

		/// <summary>
		/// With eos true, a closed connection before the type byte returns null instead of
		/// throwing.
		/// </summary>
		internal ScpCommand RecvCommand(bool eos)
		{
			byte[] buf = new byte[1];
			int read = this.Receive(buf, 0, 1);
			if (read == 0) {
				this.fScp.WriteToTrace(AlsaVia.LogLevel.Info, "Info", "Connection closed.");
				if (eos)
					return null;
				throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
			}

			ScpCommandType ct = (ScpCommandType) buf[0];
			switch (ct) {
				case ScpCommandType.SetSuccess:
					this.fScp.WriteToTrace(AlsaVia.LogLevel.Debug, "Response", "{0}", ScpCommand.DescribeStatus(ct));
					return new ScpCommand(ScpCommandType.SetSuccess);
				case ScpCommandType.FinishDirectory:
					// The rest of the line is read and discarded.
					this.ReadString((char) 10);
					this.fScp.WriteToTrace(AlsaVia.LogLevel.Debug, "Response", "{0}", ScpCommand.DescribeStatus(ct));
					return new ScpCommand(ScpCommandType.FinishDirectory);
				case ScpCommandType.SetFatalError:
				case ScpCommandType.SetWarning:
					string m1 = this.ReadString((char) 10);
					this.fScp.WriteToTrace(AlsaVia.LogLevel.Debug, "Response", "{0}{1}", ScpCommand.DescribeStatus(ct), m1);
					// Warnings and fatal errors alike end the call with the server's message.
					throw new ScpException(m1, ScpExceptionStatus.ProtocolError);
				case ScpCommandType.CreateFile:
				case ScpCommandType.CreateDirectory:
					// Mode and length end at the first two spaces and the name takes the rest of
					// the line, so it may contain spaces.
					string m = this.ReadString((char) 32);
					string ls = this.ReadString((char) 32);
					long l;
					if (!Int64.TryParse(ls, out l))
						throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
					string f = this.ReadString((char) 10);
					ScpCommand cc = new ScpCommand(ct, m, l, f);
					this.fScp.WriteToTrace(AlsaVia.LogLevel.Debug, "Response", "{0}", cc);
					return cc;
				case ScpCommandType.SetTime:
					string ms = this.ReadString((char) 32);
					// The second and fourth fields are read only to consume them.
					string x = this.ReadString((char) 32);
					string as1 = this.ReadString((char) 32);
					this.ReadString((char) 10);
					long m2, a;
					if (!Int64.TryParse(ms, out m2))
						throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
					if (!Int64.TryParse(as1, out a))
						throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
					ScpCommand tc = new ScpCommand(ScpCommandType.SetTime, m2, a);
					this.fScp.WriteToTrace(AlsaVia.LogLevel.Debug, "Response", "{0}", tc);
					return tc;
				default:
					this.fScp.WriteToTrace(AlsaVia.LogLevel.Debug, "Response", "{0}", ScpCommand.DescribeStatus(ct));
					throw new InvalidOperationException("Invalid command.");
			}
		}

		internal long Upload(string fileName, string remotePath, string targetName, System.IO.Stream local, long length)
		{
			long total = 0;
			const int bufferSize = 8192;
			byte[] buf = new byte[bufferSize];

			// The remote file is always created with mode 0644.
			this.Send(new ScpCommand(ScpCommandType.CreateFile, "0644", length, targetName));

			ScpCommand response = this.RecvCommand();
			if ((byte) response.Command != 0)
				throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);

			this.fScp.WriteToTrace(LogLevel.Debug, "Info", "Uploading {0} bytes of data.", length);
			this.fScp.NotifyCallback(ScpTransferState.Uploading, remotePath, fileName, false, 0, 0, this.fCallback);

			while (true) {
				int rbyte = buf.Length;
				// With a known length each read is capped at what remains, so rbyte reaches 0
				// exactly when total equals length; 20000 bytes go as 8192, 8192 and 3616. A
				// stream that ends sooner throws.
				if (length >= 0)
					rbyte = (int) Math.Min(length - total, rbyte);

				if (rbyte > 0) {
					rbyte = local.Read(buf, 0, rbyte);
					if (rbyte == 0)
						throw new ScpException("Local file changed while uploading.", ScpExceptionStatus.OperationFailure);
				}

				if (rbyte == 0) {
					// Completion: a final callback, then a success byte, and the server must
					// answer with success too.
					this.fScp.NotifyCallback(ScpTransferState.Uploading, remotePath, fileName, true, total, 0, this.fCallback);

					this.Send(new ScpCommand(ScpCommandType.SetSuccess));
					response = this.RecvCommand();
					if ((byte) response.Command != 0)
						throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);

					return total;
				}

				this.Send(buf, 0, rbyte);
				this.fScp.WriteToTrace(LogLevel.Trace, "Command", "({0} bytes)", rbyte);

				total += rbyte;
				this.fScp.NotifyCallback(ScpTransferState.Uploading, remotePath, fileName, false, total, rbyte, this.fCallback);
			}
		}

		internal long Download(string remotePath, string fileName, ScpCommand command, System.IO.Stream local)
		{
			long total = 0;
			byte[] buffer = new byte[16384];
			int bytesRead = 0;
			long rest;

			while (true) {
				// Reads exactly command.Length bytes; a zero-length file goes straight to the
				// completion callback.
				rest = command.Length - total;
				if (rest == 0) {
					this.fScp.NotifyCallback(ScpTransferState.Downloading, remotePath, fileName, true, total, bytesRead, this.fCallback);
					break;
				}

				// Each progress callback reports the size of the previous read, so the first one
				// reports 0.
				this.fScp.NotifyCallback(ScpTransferState.Downloading, remotePath, fileName, false, total, bytesRead, this.fCallback);

				bytesRead = (int) Math.Min(rest, buffer.Length);
				// Receive may return less than asked, and the loop runs until rest is 0; 40000
				// bytes could come as 16384, 16384 and 7232.
				bytesRead = this.Receive(buffer, 0, bytesRead);
				if (bytesRead == 0) {
					this.fScp.WriteToTrace(LogLevel.Info, "Info", "Connection closed.");
					throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
				}

				this.fScp.WriteToTrace(LogLevel.Trace, "Response", "({0} bytes)", bytesRead);

				total += bytesRead;
				local.Write(buffer, 0, bytesRead);
			}

			// After the data the server sends a status byte, which must be success before this
			// side answers with its own.
			ScpCommand ack = this.RecvCommand();
			if ((byte) ack.Command != 0)
				throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);

			this.Send(new ScpCommand(ScpCommandType.SetSuccess));

			return total;
		}

		public void Close()
		{
			this.fChannel.Close();
		}
	}
}
