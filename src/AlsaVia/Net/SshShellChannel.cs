/*
 * Adapts an SSH secure channel to the ShellChannel interface by forwarding sends, receives,
 * resizing and breaks to the channel, and logging the byte counts and data moved. Connection state
 * comes from the channel's state combined with a local closed flag that only Close sets, while
 * buffered unread data still counts as connected. GetConnectionState and Poll lock on the channel
 * object while they query it. ExitCode may block after EOF until the exit status or the channel's
 * close arrives.
 */
using System.Threading;
using AlsaVia.TerminalEmulation;

namespace AlsaVia.Net
{
	internal class SshShellChannel : ShellChannel
	{
		public const string TerminalType = "vt100";
		public const int DefaultWidth = 80;
		public const int DefaultHeight = 25;

		/// <summary>
		/// Passes null terminal options, so SendBreak on a channel built this way always uses the
		/// SSH break request.
		/// </summary>
		internal SshShellChannel(Ssh ssh, SshSecureChannel sshChannel, ShellChannelOptions shellChannelOptions)
			: this(ssh, sshChannel, shellChannelOptions, null)
		{
		}

		internal SshShellChannel(Ssh ssh, SshSecureChannel sshChannel, ShellChannelOptions shellChannelOptions, TerminalOptions terminalOptions)
		{
			m_ssh = ssh;
			m_sshSession = ssh.Session;
			m_sshChannel = sshChannel;
			m_shellChannelOptions = shellChannelOptions;
			m_terminalOptions = terminalOptions;
		}

		/// <summary>
		/// One-byte control characters sent in place of an SSH break when the terminal options ask
		/// for them.
		/// </summary>
		private static readonly byte[] CtrlC = { 3 };
		private static readonly byte[] CtrlX = { 24 };
		private static readonly byte[] CtrlZ = { 26 };

		public override ShellChannelOptions Options
		{
			get { return m_shellChannelOptions; }
		}

		public override int Available
		{
			get { return m_sshChannel.GetAvailable(); }
		}

		public override bool Connected
		{
			get
			{
				// Unread data keeps the channel reported as connected even after a remote close or
				// a local Close, so callers can still drain the remaining output.
				if (m_sshChannel.GetAvailable() > 0)
				{
					return true;
				}
				else
				{
					return (m_sshChannel.State == SshSecureChannelState.Open && m_closed == false);
				}
			}
		}

		public override int ExitCode
		{
			get
			{
				// sshd may send EOF before exit-status: after EOF, the status or the channel's close
				// is awaited (for the session's timeout at most); the status is read again after the
				// wait, as the close may come with it. Without a status this returns 0.
				SshSecureChannelExitStatus exitStatus;
				// The counter counts one-millisecond sleeps, so a session timeout of 5000 allows
				// about 5000 iterations or more; a zero or negative timeout means waiting with no
				// practical limit.
				int waited = 0, timeout = m_sshSession.Timeout > 0 ? m_sshSession.Timeout : int.MaxValue;
				while ((exitStatus = m_sshChannel.ExitStatus) == null && m_sshChannel.State == SshSecureChannelState.Eof && waited++ < timeout)
					Thread.Sleep(1);
                return ((exitStatus = m_sshChannel.ExitStatus) == null ? 0 : (int)exitStatus.ExitCode);
            }
		}

		public override int TerminalWidth
		{
			get { return m_sshChannel.TerminalWidth; }
		}

		public override int TerminalHeight
		{
			get { return m_sshChannel.TerminalHeight; }
		}

		public override ShellChannelState GetConnectionState()
		{
			lock (m_sshChannel)
			{
				if (m_sshChannel.GetAvailable() > 0)
				{
					return ShellChannelState.Connected;
				}
				else
				{
					return (m_sshChannel.State == SshSecureChannelState.Open && m_closed == false) ? ShellChannelState.Connected : ShellChannelState.NotConnected;
				}
			}
		}

		public override PollResult Poll(int microSeconds)
		{
			lock (m_sshChannel)
			{
				// A socket that is readable but has no available bytes means the peer sent EOF or
				// closed, so that case reports Closed rather than data.
				if (m_sshChannel.Poll(microSeconds, SocketSelectMode.SelectRead) == false)
				{
					return PollResult.NoData;
				}
				else if (m_sshChannel.Available > 0)
				{
					return PollResult.DataAvailable;
				}
				else
				{
					return PollResult.Closed;
				}
			}
		}

		public override int Send(byte[] buffer, int offset, int count)
		{
			int sent = m_sshChannel.Send(buffer, offset, count);

			// Logging uses the count Send returned, so only the bytes actually sent are logged and
			// dumped.
			m_ssh.LogMessage(LogLevel.Info, "Info", "Sent {0} bytes of data.", new object[] { sent });
			m_ssh.LogBytes(LogLevel.Debug, "Info", "Sent data: ", buffer, offset, sent);
			return sent;
		}

		public override int Receive(byte[] buffer, int offset, int count)
		{
			int received = m_sshChannel.Receive(buffer, offset, count);

			m_ssh.LogMessage(LogLevel.Info, "Info", "Received {0} bytes of data.", new object[] { received });
			m_ssh.LogBytes(LogLevel.Debug, "Info", "Received data: ", buffer, offset, received);
			return received;
		}

		public override void SetTerminalSize(int width, int height)
		{
			m_sshChannel.SetTerminalSize(width, height);
			m_ssh.LogMessage(LogLevel.Info, "Info", "Set terminal size to {0}x{1}.", new object[] { width, height });
		}

		public override void SendBreak(int breakLength)
		{
			// Without terminal options the SSH break request is used, and any unlisted sequence
			// value also falls through to it.
			BreakSequence breakSequence = BreakSequence.SshBreakCommand;

			if (m_terminalOptions != null)
			{
				breakSequence = m_terminalOptions.BreakSequence;
			}

			switch (breakSequence)
			{
				case BreakSequence.ControlC:
					Send(CtrlC, 0, CtrlC.Length);
					break;

				case BreakSequence.ControlX:
					Send(CtrlX, 0, CtrlX.Length);
					break;

				case BreakSequence.ControlZ:
					Send(CtrlZ, 0, CtrlZ.Length);
					break;

				case BreakSequence.SshBreakCommand:
				default:
					// Only this branch uses breakLength; the control-character branches ignore it.
					m_sshChannel.SendBreak(breakLength);
					break;
			}
		}

		public override void KeepAlive()
		{
			m_sshSession.KeepAlive();
		}

		public override bool TreatExtendedDataAsNormal
		{
			get
			{
				return m_sshChannel.ExtendedDataMode == SshSecureChannelExtendedDataMode.Normal;
			}
			set
			{
				// False sets the mode to Ignore, so extended data such as stderr is not delivered
				// as normal data.
				if (value)
				{
					m_sshChannel.ExtendedDataMode = SshSecureChannelExtendedDataMode.Normal;
				}
				else
				{
					m_sshChannel.ExtendedDataMode = SshSecureChannelExtendedDataMode.Ignore;
				}
			}
		}

		public override void Close()
		{
			// Repeated calls return here; the flag is set only after the channel's Close returns,
			// so if that call throws, a later Close tries again.
			if (m_closed) return;

			if (m_sshChannel != null)
			{
				m_sshChannel.Close();
			}
			m_closed = true;
		}

		private Ssh m_ssh;
		private SshSession m_sshSession;
		private SshSecureChannel m_sshChannel;
		private readonly ShellChannelOptions m_shellChannelOptions;
		private readonly TerminalOptions m_terminalOptions;
        /// <summary>
        /// Read by Connected and GetConnectionState; only Close sets it.
        /// </summary>
        private bool m_closed = false;
	}
}
