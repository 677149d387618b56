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

		/// <summary>
		/// The message of a failed licence check for the named product.
		/// </summary>
		public static string CreateLicenseError(string product)
		{
			return string.Format("No valid licence for {0} was found.", product);
		}

		public static ArgumentOutOfRangeException InvalidEnumArgument(string paramName, object actualValue, string message)
		{
			return new ArgumentOutOfRangeException(paramName, actualValue, message);
		}
	}
}
