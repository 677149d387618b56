namespace AlsaVia.FileSystem
{
	/// <summary>
	/// How finely two file times are compared: Exact to the tick, Granular to whole seconds,
	/// Faux to two-second steps (FAT times), DateOnly to the day.
	/// </summary>
	public enum TimeComparisonType
	{
		Exact,
		Granular,
		Faux,
		DateOnly
	}
}
