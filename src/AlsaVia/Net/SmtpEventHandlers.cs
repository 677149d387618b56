namespace AlsaVia.Net
{
	/// <summary>
	/// Handles notifications about sent SMTP commands.
	/// </summary>
	public delegate void SmtpCommandSentEventHandler(object sender, SmtpCommandSentEventArgs e);

	/// <summary>
	/// Handles notifications about rejected recipients.
	/// </summary>
	public delegate void SmtpRejectedRecipientEventHandler(object sender, SmtpRejectedRecipientEventArgs e);

	/// <summary>
	/// Handles notifications about replies read from the SMTP server.
	/// </summary>
	public delegate void SmtpResponseReadEventHandler(object sender, SmtpResponseReadEventArgs e);

	/// <summary>
	/// Handles notifications about <see cref="SmtpState">SMTP state</see> changes.
	/// </summary>
	public delegate void SmtpStateChangedEventHandler(object sender, SmtpStateChangedEventArgs e);

	/// <summary>
	/// Handles notifications about message transfer progress.
	/// </summary>
	public delegate void SmtpTransferProgressEventHandler(object sender, SmtpTransferProgressEventArgs e);
}
