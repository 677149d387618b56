namespace AlsaVia.FileSystem
{
	/// <summary>
	/// The precision at which file times are compared (e.g. for OverwriteMode.OverwriteIfOlder).
	/// </summary>
	public enum TimeComparisonType
	{
		/// <summary>Times are compared to the tick.</summary>
		Exact = 0,

		/// <summary>Fractions of a second are ignored.</summary>
		Second = 1,

		/// <summary>Seconds are rounded down to an even number (FAT file times).</summary>
		TwoSeconds = 2,

		/// <summary>Only the dates are compared.</summary>
		Date = 3
	}
}
