namespace AlsaVia.Net
{
	/// <summary>
	/// None is 0, ahead of Connected and Closed.
	/// </summary>
	public enum SshSecureChannelState
	{
		None,
		Connected,
		Closed
	}
}
