namespace AlsaVia.Net
{
    /// <summary>
    /// State of the message transfer.
    /// </summary>
    public enum SmtpTransferState : int {
		/// <summary>
		/// Completed.
		/// </summary>
		None = 0,		
		/// <summary>
		/// In progress of sending.
		/// </summary>
		Sending = 2
	}
}
