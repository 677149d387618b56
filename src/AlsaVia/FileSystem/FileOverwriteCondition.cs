namespace AlsaVia.FileSystem
{
	/// <summary>
	/// When an Overwrite answer to a file-exists problem overwrites.
	/// </summary>
	public enum FileOverwriteCondition
	{
		All = 0,

		Older = 1,

		DifferentSize = 2,

		DifferentChecksum = 3
	}
}
