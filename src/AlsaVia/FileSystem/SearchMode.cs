namespace AlsaVia.FileSystem
{
	/// <summary>
	/// How a path or mask selects items for a multi-file operation.
	/// </summary>
	public enum SearchMode
	{
		/// <summary>The named item; for a directory, the directory with the items directly in it.</summary>
		Single = 0,

		/// <summary>The named item with everything below it.</summary>
		Recurse = 1,

		/// <summary>The last segment is a mask matched against the items directly in its directory.</summary>
		Backward = 2,

		/// <summary>The last segment is a mask matched in its directory and in all directories below it.</summary>
		RecurseBackward = 3
	}
}
