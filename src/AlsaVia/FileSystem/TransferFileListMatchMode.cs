namespace AlsaVia.FileSystem
{
	/// <summary>
	/// How TransferFileList.IsMatch tests a path.
	/// </summary>
	public enum TransferFileListMatchMode
	{
		/// <summary>The whole relative path must match a rule.</summary>
		FullPath = 0,

		/// <summary>The path relative to the base (a path at the base is tested as ".").</summary>
		RelativePath = 1,

		/// <summary>True also for a directory on the way to a possible match, so traversal goes down into it.</summary>
		IgnoreOutOfChain = 2
	}
}
