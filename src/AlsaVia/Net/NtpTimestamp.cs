using System;

namespace AlsaVia.Net
{
	/// <summary>
	/// NTP timestamp (RFC 5905): whole seconds since 1 January 1900 UTC in the high 32 bits, the
	/// fraction of a second in the low 32. Seconds with the top bit clear are read as era 1, which
	/// starts on 7 February 2036 (RFC 4330, section 3).
	/// </summary>
	public struct NtpTimestamp
	{
		private static readonly DateTime Era0 = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private static readonly DateTime Era1 = new DateTime(2036, 2, 7, 6, 28, 16, DateTimeKind.Utc);

		private readonly ulong value;

		internal NtpTimestamp(ulong value)
		{
			this.value = value;
		}

		/// <summary>
		/// A local or unspecified time is taken as local time and converted to UTC first.
		/// </summary>
		public NtpTimestamp(DateTime time)
		{
			time = time.ToUniversalTime();
			ulong ticks = (ulong)(time - (time < Era1 ? Era0 : Era1)).Ticks;
			value = ((ticks / TimeSpan.TicksPerSecond) << 32) | (((ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond);
		}

		public static NtpTimestamp Now
		{
			get { return new NtpTimestamp(DateTime.UtcNow); }
		}

		internal ulong Value
		{
			get { return value; }
		}

		/// <summary>
		/// The fraction of the second in whole microseconds (0 to 999999).
		/// </summary>
		public int Microsecond
		{
			get { return (int)(((value & 0xFFFFFFFF) * 1000000) >> 32); }
		}

		public DateTime ToUniversalTime()
		{
			uint seconds = (uint)(value >> 32);
			DateTime era = (seconds & 0x80000000) != 0 ? Era0 : Era1;
			return era.AddTicks(seconds * TimeSpan.TicksPerSecond + (long)(((value & 0xFFFFFFFF) * TimeSpan.TicksPerSecond) >> 32));
		}

		public DateTime ToLocalTime()
		{
			return ToUniversalTime().ToLocalTime();
		}

		/// <summary>
		/// Whole seconds since 1 January 1970 UTC.
		/// </summary>
		public long ToUnixTime()
		{
			return (ToUniversalTime() - DateTime.UnixEpoch).Ticks / TimeSpan.TicksPerSecond;
		}

		/// <summary>
		/// The sum wraps at 2^32 seconds, as NTP arithmetic does.
		/// </summary>
		public static NtpTimestamp operator +(NtpTimestamp timestamp, NtpTimestampDifference difference)
		{
			return new NtpTimestamp(unchecked(timestamp.value + (ulong)difference.Value));
		}

		/// <summary>
		/// Signed difference; right for timestamps less than 68 years apart, even across an era.
		/// </summary>
		public static NtpTimestampDifference operator -(NtpTimestamp left, NtpTimestamp right)
		{
			return new NtpTimestampDifference(unchecked((long)(left.value - right.value)));
		}
	}
}
