namespace AlsaVia.Net
{
	/// <summary>
	/// Discard is 0, so default(SshSecureChannelExtendedDataMode) is Discard.
	/// </summary>
	public enum SshSecureChannelExtendedDataMode
	{
		Discard,
		TreatAsNormalData
	}
}
