using System;

namespace AlsaVia
{
	/// <summary>
	/// Builds the argument exceptions the library throws.
	/// </summary>
	internal static class ArgumentErrors
	{
		public static ArgumentOutOfRangeException ArgumentOutOfRange(string paramName, object actualValue, string message)
		{
			return new ArgumentOutOfRangeException(paramName, actualValue, message);
		}
	}
}
