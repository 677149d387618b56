namespace AlsaVia.FileSystem
{
	/// <summary>
	/// The operation a multi-file run performs.
	/// </summary>
	public enum FileTransferType
	{
		/// <summary>Local items to the remote side (to an archive: add).</summary>
		Upload = 0,

		/// <summary>Remote items to the local side (from an archive: extract).</summary>
		Download = 1,

		/// <summary>Remote items are deleted.</summary>
		Delete = 2,

		/// <summary>Remote items are only collected.</summary>
		List = 3,

		/// <summary>A remote directory is created (a single step, not a multi-file run).</summary>
		CreateDirectory = 4
	}
}
