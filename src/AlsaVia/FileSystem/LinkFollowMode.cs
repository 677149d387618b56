namespace AlsaVia.FileSystem
{
	/// <summary>
	/// How a multi-file operation treats symbolic links it meets.
	/// </summary>
	public enum LinkFollowMode
	{
		/// <summary>A link is processed as the item it points to.</summary>
		FollowLinks = 0,

		/// <summary>Links are left out.</summary>
		SkipLinks = 1,

		/// <summary>A link is reported as a problem.</summary>
		ThrowException = 2
	}
}
