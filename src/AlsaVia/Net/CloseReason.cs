namespace AlsaVia.Net
{
	/// <summary>
	/// Why Ftp closes a control or data connection (chooses the log line and what else closes).
	/// </summary>
	internal enum CloseReason
	{
		Unspecified,
		ConnectionClosed,
		ConnectionError,
		Failure,
		Quit,
		WithCC,
		CCError,
		CCQuit,
		AbortException,
		ByError,
		ByNextStream,
		ServerClosed,
		ServerProblem,
		ServerFaulted,
		ByDispose
	}
}
