namespace AlsaVia.Net
{
	/// <summary>
	/// Discard is 0, so default(SshSecureChannelExtendedDataMode) is Discard.
	/// </summary>
	[System.Flags]
	public enum SshSecureChannelExtendedDataMode
	{
		Discard,
		TreatAsNormalData,
		/// <summary>Extended data is dropped without an ExtendedDataReceived event.</summary>
		NoData = 2,
		/// <summary>Each arrival of data (and the end, with length 0) is announced by an ExtendedDataReceived event of type StdErr.</summary>
		StdErrRedirect = 4,
		Ignore = Discard,
		IgnoreExtended = Discard,
		Normal = TreatAsNormalData
	}
}
