namespace AlsaVia.Net
{
    /// <summary>
    /// State of the SMTP connection.
    /// </summary>
    public enum SmtpState {
		/// <summary>
		/// Not connected. Pointless commands can be sent like RSET and NOOP.
		/// </summary>
		Disconnected,
		/// <summary>
		/// Socket is being connected to origin server.
		/// </summary>
		Connecting,
		/// <summary>
		/// Waiting for instructions.
		/// </summary>
		Ready,
		/// <summary>
		/// Sending data.
		/// </summary>
		Sending,
		/// <summary>
		/// Reading data.
		/// </summary>
		Reading,
		/// <summary>
		/// Processing a response after reading it.
		/// </summary>
		Processing,
		/// <summary>
		/// Working while <see cref="SmtpExtensions.Pipelining"/> enabled.
		/// </summary>
		Pipelining = 7,	
		/// <summary>
		/// Not connected, SmtpClient disposed. Can't use any methods or properties from SmtpClient.
		/// </summary>
		Disposed = 6
	}
}
