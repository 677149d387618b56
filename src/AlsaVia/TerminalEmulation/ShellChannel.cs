namespace AlsaVia.TerminalEmulation {
	/// <summary>
	/// Represents an abstracted shell connection.
	/// </summary>
	public abstract class ShellChannel {
		/// <summary>
		/// Backs the pseudo-flag 0x100000, which is kept apart from the Options flags.
		/// </summary>
		private bool forceTelnetSendEscapeCr;

		/// <summary>
		/// Gets the create options supported by this channel.
		/// </summary>
		public abstract ShellChannelOptions Options { get; }

		/// <summary>
		/// Gets the amount of bytes that are available for reading.
		/// </summary>
		public abstract int Available { get; }

		/// <summary>
		/// Indicates if the shell channel is still connected.
		/// </summary>
		public abstract bool Connected { get; }

		/// <summary>
		/// The width of the terminal in characters.
		/// </summary>
		public abstract int TerminalWidth { get; }

		/// <summary>
		/// The height of the terminal in characters.
		/// </summary>
		public abstract int TerminalHeight { get; }

		internal bool ForceTelnetSendEscapeCr {
			get { return forceTelnetSendEscapeCr; }
			set { forceTelnetSendEscapeCr = value; }
		}

		/// <summary>
		/// Checks for the given flag in the <see cref="Options"/> flags.
		/// </summary>
		public bool HasFlag(ShellChannelOptions option) {
			// This value is answered from ForceTelnetSendEscapeCr instead of Options, so
			// subclasses do not need to report it.
			if (option == (ShellChannelOptions) 0x100000) {
				return ForceTelnetSendEscapeCr;
			}
			// True only when every bit of option is set; passing several flags together requires
			// all of them.
			return (Options & option) == option;
		}

		/// <summary>
		/// Gets the connection state of the connection to the server.
		/// </summary>
		public abstract ShellChannelState GetConnectionState();

		/// <summary>
		/// Polls the shell channel whether the server sent new information.
		/// </summary>
		/// <param name="microSeconds">
		/// Amount of micro seconds to wait for a response before returning.
		/// </param>
		public abstract PollResult Poll(int microSeconds);

		/// <summary>
		/// Sends data to the server.
		/// </summary>
		public abstract int Send(byte[] buffer, int offset, int count);

		/// <summary>
		/// Reads data that the server sent.
		/// </summary>
		public abstract int Receive(byte[] buffer, int offset, int count);

		/// <summary>
		/// Sends the break key to the server.
		/// </summary>
		/// <param name="breakLength">
		/// The time in milliseconds to send a break.
		/// Typically this is a value between 250 and 500 milliseconds.
		/// </param>
		public virtual void SendBreak(int breakLength) {}

		/// <summary>
		/// Sends a dummy character to the remote host to prevent timeouts.
		/// </summary>
		public virtual void KeepAlive() {}

		/// <summary>
		/// Returns the exit code.
		/// </summary>
		public virtual int ExitCode {
			// The default reports zero for channels that do not track an exit code.
			get { return 0; }
		}

		/// <summary>
		/// When the current connection sent extended output sequences, this
		/// property toggles whether this output is treated as regular output or 
		/// error output.
		/// </summary>
		public virtual bool TreatExtendedDataAsNormal {
			// The default ignores assignments and always reports false.
			get { return false; }
			set { }
		}

		/// <summary>
		/// Sets the terminal size.
		/// </summary>
		public abstract void SetTerminalSize(int width, int height);

		/// <summary>
		/// Closes the shell channel.
		/// </summary>
		public abstract void Close();
	}
}
