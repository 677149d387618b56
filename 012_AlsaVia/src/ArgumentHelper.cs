using System;

namespace AlsaVia
{
	/// <summary>
	/// Builds the argument exceptions the terminal code throws for values out of range.
	/// </summary>
	internal static class ArgumentHelper
	{
		public static ArgumentOutOfRangeException CreateOutOfRangeException(string paramName, object actualValue, string message)
		{
			return new ArgumentOutOfRangeException(paramName, actualValue, message);
		}

		public static ArgumentOutOfRangeException CreateArgumentOutOfRangeException(string paramName, object actualValue, string message)
		{
			return new ArgumentOutOfRangeException(paramName, actualValue, message);
		}

		public static ArgumentOutOfRangeException InvalidEnumArgument(string paramName, object actualValue, string message)
		{
			return new ArgumentOutOfRangeException(paramName, actualValue, message);
		}
	}
}
