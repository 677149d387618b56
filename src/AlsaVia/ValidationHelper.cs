using System;

namespace AlsaVia
{
	/// <summary>
	/// Argument and availability errors raised by the time clients and the shared helpers.
	/// </summary>
	internal static class ValidationHelper
	{
		public static ArgumentOutOfRangeException OutOfRange(string paramName, object actualValue, string message)
		{
			return new ArgumentOutOfRangeException(paramName, actualValue, message);
		}

		/// <summary>
		/// Message for a component whose licence check did not pass.
		/// </summary>
		public static string NotLicensedMessage(string component)
		{
			return string.Format("The {0} component is not licensed.", component);
		}
	}
}
