/*
 * Writes a day-of-week value to an XmlWriter as one of ten strings: the seven day names plus Day,
 * Weekday and WeekendDay. Each case writes its member's name verbatim, and any other value throws.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DayOfWeekWriter
	{
		public static void WriteDayOfWeek(XmlWriter writer, DayOfWeekType value)
		{
			DayOfWeekType dayOfWeekType = value;
			switch (dayOfWeekType)
			{
			case DayOfWeekType.Sunday:
				writer.WriteValue("Sunday");
				return;
			case DayOfWeekType.Monday:
				writer.WriteValue("Monday");
				return;
			case DayOfWeekType.Tuesday:
				writer.WriteValue("Tuesday");
				return;
			case DayOfWeekType.Wednesday:
				writer.WriteValue("Wednesday");
				return;
			case DayOfWeekType.Thursday:
				writer.WriteValue("Thursday");
				return;
			case DayOfWeekType.Friday:
				writer.WriteValue("Friday");
				return;
			case DayOfWeekType.Saturday:
				writer.WriteValue("Saturday");
				return;
			// Day, Weekday and WeekendDay are accepted alongside the seven named days and are
			// written the same way, as their own names.
			case DayOfWeekType.Day:
				writer.WriteValue("Day");
				return;
			case DayOfWeekType.Weekday:
				writer.WriteValue("Weekday");
				return;
			case DayOfWeekType.WeekendDay:
				writer.WriteValue("WeekendDay");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
