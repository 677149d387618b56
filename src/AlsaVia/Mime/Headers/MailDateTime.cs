using System;
using MK = MimeKit;

namespace AlsaVia.Mime.Headers
{
	/// <summary>A date of a mail header: a point in time and the zone offset it was written in.</summary>
	[Serializable]
	public class MailDateTime
	{
		private readonly DateTimeOffset value;

		/// <summary>A local or unspecified time takes this machine's offset; a UTC time takes +0000.</summary>
		public MailDateTime(DateTime dateTime)
		{
			this.value = dateTime.Kind == DateTimeKind.Utc ? new DateTimeOffset(dateTime) : new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Local));
		}

		internal MailDateTime(DateTimeOffset value)
		{
			this.value = value;
		}

		public DateTime UniversalTime
		{
			get { return this.value.UtcDateTime; }
		}

		/// <summary>The zone offset the date was written with.</summary>
		public TimeSpan TimeZone
		{
			get { return this.value.Offset; }
		}

		public override bool Equals(object obj)
		{
			MailDateTime other = obj as MailDateTime;
			return other != null && this.value.Equals(other.value) && this.value.Offset == other.value.Offset;
		}

		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}

		/// <summary>The RFC 5322 form, e.g. "Tue, 07 Mar 2012 14:05:00 +0100".</summary>
		public override string ToString()
		{
			return MK.Utils.DateUtils.FormatDate(this.value);
		}
	}
}
