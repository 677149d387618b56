using System;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// A failure of one item (read, write, list, delete) that a multi-file operation reports as a
	/// problem, so the run can skip or retry the item instead of ending.
	/// </summary>
	internal class BatchItemException : Exception
	{
		public BatchItemException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
