using System;
using System.Globalization;

namespace AlsaVia.Net
{
	/// <summary>
	/// Signed difference of two NTP timestamps: seconds in the high 32 bits, fraction in the low 32.
	/// </summary>
	public struct NtpTimestampDifference
	{
		private readonly long value;

		internal NtpTimestampDifference(long value)
		{
			this.value = value;
		}

		internal long Value
		{
			get { return value; }
		}

		public double TotalSeconds
		{
			get { return value / 4294967296.0; }
		}

		public override string ToString()
		{
			return TotalSeconds.ToString("+0.000000;-0.000000", CultureInfo.InvariantCulture) + " s";
		}
	}
}
