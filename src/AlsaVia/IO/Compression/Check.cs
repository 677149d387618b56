using System;

namespace AlsaVia.IO.Compression
{
	/// <summary>
	/// Argument checks the compression classes call (Check.Argument.*, Check.ValidateEnum).
	/// </summary>
	internal static class Check
	{
		internal static class Argument
		{
			internal static ArgumentOutOfRangeException ArgumentOutOfRange(string paramName, object actualValue, string message)
			{
				return new ArgumentOutOfRangeException(paramName, actualValue, message);
			}

			internal static void IsEnumValue(Enum value, string paramName)
			{
				ValidateEnum(value, paramName);
			}
		}

		/// <summary>
		/// Refuses a value that is none of the enum's members; with allowFlags, a combination of
		/// [Flags] members passes too.
		/// </summary>
		internal static void ValidateEnum(Enum value, string paramName, bool allowFlags = false)
		{
			Type type = value.GetType();
			if (Enum.IsDefined(type, value))
				return;
			if (allowFlags)
			{
				ulong all = 0;
				foreach (object v in Enum.GetValues(type))
					all |= Convert.ToUInt64(v);
				if ((Convert.ToUInt64(value) & ~all) == 0)
					return;
			}
			throw new ArgumentOutOfRangeException(paramName, value, "Argument value is not valid.");
		}
	}
}
