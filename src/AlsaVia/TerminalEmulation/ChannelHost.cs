using System;
using System.Text;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Holds the ShellChannel a terminal, Shell or file transfer talks through. Bytes read from the
	/// channel wait in a raw buffer: file transfers take them as they are, the terminal takes them
	/// decoded with the options' encoding. Wait times are given in microseconds, as Poll takes
	/// them.
	/// </summary>
	internal class ChannelHost : IOutgoingStream, IIncomingChannel, ILocalEcho
	{
		private readonly object syncRoot = new object();
		private ShellChannel channel;
		private TerminalOptions options;
		private Encoding announced;
		private Decoder decoder;
		private Encoding decoderEncoding;
		private readonly byte[] readBuffer = new byte[4096];
		private byte[] pending = new byte[4096];
		private int pendingCount;
		private char[] chars = new char[4096];
		private int charOffset;
		private int charCount;
		private bool transferActive;
		private bool probingShell;

		public bool IsBound
		{
			get { return channel != null; }
		}

		public ShellChannel Channel
		{
			get { return channel; }
		}

		public int TerminalWidth
		{
			get { return channel.TerminalWidth; }
		}

		public void Attach(ShellChannel shellChannel)
		{
			SetChannel(shellChannel);
		}

		public void SetChannel(ShellChannel shellChannel)
		{
			lock (syncRoot)
			{
				channel = shellChannel;
				pendingCount = 0;
				charCount = 0;
				charOffset = 0;
				announced = null;
			}
		}

		/// <summary>
		/// Closes the channel and forgets it.
		/// </summary>
		public void Detach()
		{
			ShellChannel shellChannel;
			lock (syncRoot)
			{
				shellChannel = channel;
				SetChannel(null);
			}
			if (shellChannel != null)
				shellChannel.Close();
		}

		public void SetOptions(TerminalOptions terminalOptions)
		{
			options = terminalOptions;
		}

		public void ApplyOptions(TerminalOptions terminalOptions)
		{
			options = terminalOptions;
		}

		public void ResizeChannel(int columns, int rows)
		{
			ShellChannel shellChannel = channel;
			if (shellChannel != null)
				shellChannel.SetTerminalSize(columns, rows);
		}

		/// <summary>
		/// While probing, the shell's error output is read as normal output.
		/// </summary>
		public bool ProbingShell
		{
			get { return probingShell; }
			set
			{
				probingShell = value;
				if (channel != null)
					channel.TreatExtendedDataAsNormal = value;
			}
		}

		/// <summary>
		/// A remote command reports its own exit code; a shell's code is the one it echoed.
		/// </summary>
		public int TranslateExitCode(int exitCode)
		{
			ShellChannel shellChannel = channel;
			if (shellChannel != null && shellChannel.HasFlag(ShellChannelOptions.RemoteExecute))
				return shellChannel.ExitCode;
			return exitCode;
		}

		public void Send(string text)
		{
			((IOutgoingStream)this).SendText(text);
		}

		public void SendBreak(int breakLength)
		{
			channel.SendBreak(breakLength);
		}

		/// <summary>
		/// Waits up to the given microseconds for data; returns the count buffered, 0 for none, -1
		/// when the channel is closed.
		/// </summary>
		public int Receive(int microSeconds)
		{
			lock (syncRoot)
			{
				if (pendingCount + charCount > 0)
					return pendingCount + charCount;
				ShellChannel shellChannel = channel;
				if (shellChannel == null)
					return -1;
				PollResult result = shellChannel.Poll(microSeconds);
				if (result == PollResult.Closed)
					return -1;
				if (result == PollResult.NoData)
					return 0;
				int n = shellChannel.Receive(readBuffer, 0, readBuffer.Length);
				if (n <= 0)
					return -1;
				AppendPending(readBuffer, 0, n);
				return n;
			}
		}

		/// <summary>
		/// Decodes all data buffered so far into output; returns the count of characters added.
		/// </summary>
		public int GetReceivedBytes(StringBuilder output)
		{
			lock (syncRoot)
			{
				DecodePending();
				int n = charCount;
				output.Append(chars, charOffset, charCount);
				charOffset = 0;
				charCount = 0;
				return n;
			}
		}

		private void AppendPending(byte[] buffer, int offset, int count)
		{
			if (pendingCount + count > pending.Length)
				Array.Resize(ref pending, Math.Max(pending.Length * 2, pendingCount + count));
			Buffer.BlockCopy(buffer, offset, pending, pendingCount, count);
			pendingCount += count;
		}

		private void DecodePending()
		{
			Encoding encoding = ((IIncomingChannel)this).TextEncoding;
			if (decoder == null || decoderEncoding != encoding)
			{
				decoder = encoding.GetDecoder();
				decoderEncoding = encoding;
			}
			if (pendingCount == 0)
				return;
			int needed = decoder.GetCharCount(pending, 0, pendingCount, false);
			if (charOffset + charCount + needed > chars.Length)
			{
				char[] larger = new char[Math.Max(chars.Length, charCount + needed)];
				Array.Copy(chars, charOffset, larger, 0, charCount);
				chars = larger;
				charOffset = 0;
			}
			charCount += decoder.GetChars(pending, 0, pendingCount, chars, charOffset + charCount, false);
			pendingCount = 0;
		}

		#region IOutgoingStream

		bool IOutgoingStream.IsOpen
		{
			get { return channel != null; }
		}

		bool IOutgoingStream.IsEncrypted
		{
			get
			{
				ShellChannel shellChannel = channel;
				return shellChannel != null && shellChannel.Connected;
			}
		}

		void IOutgoingStream.SendText(string text)
		{
			byte[] data = ((IIncomingChannel)this).TextEncoding.GetBytes(text);
			((IOutgoingStream)this).SendBytes(data, 0, data.Length);
		}

		void IOutgoingStream.SendBytes(byte[] buffer, int offset, int count)
		{
			ShellChannel shellChannel = channel;
			if (shellChannel == null)
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The terminal is not bound to a channel.");
			while (count > 0)
			{
				int sent = shellChannel.Send(buffer, offset, count);
				offset += sent;
				count -= sent;
			}
		}

		void IOutgoingStream.SendCode(int code)
		{
			SendBreak(code);
		}

		void IOutgoingStream.FlushOutput()
		{
		}

		#endregion

		#region IIncomingChannel

		bool IIncomingChannel.HasPendingData
		{
			get { return pendingCount + charCount > 0; }
		}

		/// <summary>
		/// True while a channel is bound and connected.
		/// </summary>
		bool IIncomingChannel.IsClosed
		{
			get
			{
				ShellChannel shellChannel = channel;
				return shellChannel != null && shellChannel.Connected;
			}
		}

		int IIncomingChannel.AvailableBytes
		{
			get { return pendingCount + charCount; }
		}

		int IIncomingChannel.PeekValue(int microSeconds)
		{
			return Receive(microSeconds);
		}

		int IIncomingChannel.ReadBytes(byte[] buffer, int offset, int count)
		{
			lock (syncRoot)
			{
				int n = Math.Min(count, pendingCount);
				Buffer.BlockCopy(pending, 0, buffer, offset, n);
				Buffer.BlockCopy(pending, n, pending, 0, pendingCount - n);
				pendingCount -= n;
				return n;
			}
		}

		/// <summary>
		/// Puts bytes back in front of the unread data.
		/// </summary>
		void IIncomingChannel.WriteBytes(byte[] buffer, int offset, int count)
		{
			lock (syncRoot)
			{
				byte[] rest = new byte[pendingCount];
				Buffer.BlockCopy(pending, 0, rest, 0, pendingCount);
				pendingCount = 0;
				AppendPending(buffer, offset, count);
				AppendPending(rest, 0, rest.Length);
			}
		}

		bool IIncomingChannel.TryReadCharacter(out char character, out int length)
		{
			lock (syncRoot)
			{
				if (charCount == 0)
				{
					charOffset = 0;
					DecodePending();
				}
				if (charCount == 0)
				{
					character = '\0';
					length = 0;
					return false;
				}
				character = chars[charOffset++];
				charCount--;
				length = charCount;
				return true;
			}
		}

		/// <summary>
		/// The exit code of the channel's remote command, once known.
		/// </summary>
		int? IIncomingChannel.ReadTimeout
		{
			get
			{
				ShellChannel shellChannel = channel;
				if (shellChannel == null)
					return null;
				return shellChannel.ExitCode;
			}
		}

		/// <summary>
		/// Closes the bound channel; it stays bound until Detach.
		/// </summary>
		void IIncomingChannel.Open()
		{
			Open();
		}

		public void Open()
		{
			ShellChannel shellChannel = channel;
			if (shellChannel != null)
				shellChannel.Close();
		}

		/// <summary>
		/// True once for each new text encoding, so the recorder can note the code page.
		/// </summary>
		bool IIncomingChannel.TryConnect()
		{
			Encoding encoding = ((IIncomingChannel)this).TextEncoding;
			if (encoding == announced)
				return false;
			announced = encoding;
			return true;
		}

		Encoding IIncomingChannel.TextEncoding
		{
			get
			{
				TerminalOptions terminalOptions = options;
				if (terminalOptions != null && terminalOptions.Encoding != null)
					return terminalOptions.Encoding;
				return Encoding.UTF8;
			}
		}

		#endregion

		bool ILocalEcho.IsLocalEchoEnabled
		{
			get { return transferActive; }
			set { transferActive = value; }
		}
	}
}
