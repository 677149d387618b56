namespace AlsaVia.Net
{
	/// <summary>
	/// None is 0, ahead of Connected and Closed.
	/// </summary>
	public enum SshSecureChannelState
	{
		None,
		Connected,
		Closed,
		/// <summary>The server sent EOF; what it sent before can still be read.</summary>
		Eof,
		/// <summary>This side sent EOF (Shutdown); the server may still send.</summary>
		ShutdownRequested,
		Open = Connected,
		Opened = Connected
	}
}
