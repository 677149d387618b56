namespace AlsaVia.FileSystem
{
	/// <summary>
	/// Whether a multi-file transfer copies its items or moves them (deleting each source once transferred).
	/// </summary>
	public enum FileCopyType
	{
		Copy = 0,

		Move = 1
	}
}
