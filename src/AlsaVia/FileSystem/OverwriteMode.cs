namespace AlsaVia.FileSystem
{
	/// <summary>
	/// What a transfer does when its destination file already exists.
	/// </summary>
	public enum OverwriteMode
	{
		/// <summary>Report the problem (problem event), failing the item unless the handler decides otherwise.</summary>
		ThrowException = 0,

		/// <summary>Overwrite the existing file.</summary>
		Overwrite = 1,

		/// <summary>Keep the existing file and skip the item.</summary>
		Skip = 2,

		/// <summary>Overwrite only when the source is newer (at the TimeComparisonType granularity).</summary>
		OverwriteIfOlder = 3,

		/// <summary>Overwrite only when the sizes differ.</summary>
		OverwriteIfDifferentSize = 4,

		/// <summary>Overwrite only when the checksums differ (where the side can compute them).</summary>
		OverwriteIfDifferentChecksum = 5,

		/// <summary>Keep the existing file and write the new one under a free name ("name (1).ext").</summary>
		Rename = 6
	}
}
