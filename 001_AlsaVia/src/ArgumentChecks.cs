using System;

namespace AlsaVia
{
	/// <summary>
	/// Builds the argument exceptions the library throws.
	/// </summary>
	internal static class ArgumentChecks
	{
		public static Exception CreateArgumentOutOfRange(string paramName, object actualValue, string message)
		{
			return new ArgumentOutOfRangeException(paramName, actualValue, message);
		}
	}
}
