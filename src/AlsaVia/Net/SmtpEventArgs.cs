using System;

namespace AlsaVia.Net
{
	/// <summary>A line of a reply read from the server.</summary>
	public class SmtpResponseReadEventArgs : EventArgs
	{
		private readonly string response;

		internal SmtpResponseReadEventArgs(string response)
		{
			this.response = response;
		}

		public string Response
		{
			get { return this.response; }
		}
	}

	/// <summary>A command sent to the server (AUTH arguments are not shown).</summary>
	public class SmtpCommandSentEventArgs : EventArgs
	{
		private readonly string command;

		internal SmtpCommandSentEventArgs(string command)
		{
			this.command = command;
		}

		public string Command
		{
			get { return this.command; }
		}
	}

	/// <summary>
	/// The server refused a recipient. Setting Ignore goes on with the other recipients; otherwise
	/// the message is not sent and Send fails listing the refused ones.
	/// </summary>
	public class SmtpRejectedRecipientEventArgs : EventArgs
	{
		private readonly string recipient;
		private readonly SmtpResponse response;

		internal SmtpRejectedRecipientEventArgs(string recipient, SmtpResponse response)
		{
			this.recipient = recipient;
			this.response = response;
		}

		public string Recipient
		{
			get { return this.recipient; }
		}

		public SmtpResponse Response
		{
			get { return this.response; }
		}

		public bool Ignore { get; set; }
	}

	public class SmtpStateChangedEventArgs : EventArgs
	{
		private readonly SmtpState oldState;
		private readonly SmtpState newState;

		internal SmtpStateChangedEventArgs(SmtpState oldState, SmtpState newState)
		{
			this.oldState = oldState;
			this.newState = newState;
		}

		public SmtpState OldState
		{
			get { return this.oldState; }
		}

		public SmtpState NewState
		{
			get { return this.newState; }
		}
	}

	/// <summary>How much of the message has gone to the server.</summary>
	public class SmtpTransferProgressEventArgs : EventArgs
	{
		private readonly SmtpTransferState state;
		private readonly long bytesTransferred;

		internal SmtpTransferProgressEventArgs(SmtpTransferState state, long bytesTransferred)
		{
			this.state = state;
			this.bytesTransferred = bytesTransferred;
		}

		public SmtpTransferState TransferState
		{
			get { return this.state; }
		}

		public long BytesTransferred
		{
			get { return this.bytesTransferred; }
		}

		/// <summary>True once the whole message is sent.</summary>
		public bool Finished
		{
			get { return this.state == SmtpTransferState.None; }
		}
	}
}
