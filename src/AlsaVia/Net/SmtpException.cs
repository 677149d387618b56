using System;

namespace AlsaVia.Net
{
	/// <summary>
	/// An SMTP operation failed: Status tells how, Response holds the server's reply when it
	/// refused a command, GetRejectedRecipients the addresses it refused.
	/// </summary>
	[Serializable]
	public class SmtpException : Exception
	{
		private readonly SmtpExceptionStatus status;
		private readonly SmtpResponse response;
		private readonly SmtpRejectedRecipient[] rejectedRecipients;

		public SmtpException(string message) : this(message, SmtpExceptionStatus.UnclassifiableError)
		{
		}

		public SmtpException(string message, SmtpExceptionStatus status) : base(message)
		{
			this.status = status;
		}

		public SmtpException(string message, Exception innerException) : this(message, innerException, SmtpExceptionStatus.UnclassifiableError)
		{
		}

		public SmtpException(string message, Exception innerException, SmtpExceptionStatus status) : base(message, innerException)
		{
			this.status = status;
		}

		internal SmtpException(string message, SmtpExceptionStatus status, SmtpRejectedRecipient[] rejectedRecipients) : base(message)
		{
			this.status = status;
			this.rejectedRecipients = rejectedRecipients;
		}

		internal SmtpException(SmtpResponse response) : base(response.Description)
		{
			this.status = SmtpExceptionStatus.ProtocolError;
			this.response = response;
		}

		public SmtpExceptionStatus Status
		{
			get { return this.status; }
		}

		public SmtpResponse Response
		{
			get { return this.response; }
		}

		public SmtpRejectedRecipient[] GetRejectedRecipients()
		{
			return this.rejectedRecipients == null ? new SmtpRejectedRecipient[0] : (SmtpRejectedRecipient[])this.rejectedRecipients.Clone();
		}
	}
}
