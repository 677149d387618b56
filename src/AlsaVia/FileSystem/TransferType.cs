namespace AlsaVia.FileSystem
{
	/// <summary>
	/// How file data is sent: as is, or as text with line ends converted.
	/// </summary>
	public enum TransferType
	{
		Binary = 0,

		Ascii = 1
	}
}
