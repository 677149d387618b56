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

		/// <summary>The message of a component whose licence check refused it.</summary>
		public static string GetNotLicensedMessage(string componentName)
		{
			return componentName + " is not licensed.";
		}
	}
}
