/*
 * Writes a day-of-week index as First, Second, Third, Fourth or Last on an XmlWriter the caller
 * has positioned; other values throw.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DayOfWeekIndexWriter
	{
		public static void WriteDayOfWeekIndex(XmlWriter writer, DayOfWeekIndexType value)
		{
			DayOfWeekIndexType dayOfWeekIndexType = value;
			switch (dayOfWeekIndexType)
			{
			case DayOfWeekIndexType.First:
				writer.WriteValue("First");
				return;
			case DayOfWeekIndexType.Second:
				writer.WriteValue("Second");
				return;
			case DayOfWeekIndexType.Third:
				writer.WriteValue("Third");
				return;
			case DayOfWeekIndexType.Fourth:
				writer.WriteValue("Fourth");
				return;
			// The text comes from these literals, not from the enum's ToString, so renaming a
			// member leaves the output unchanged until its literal is edited too.
			case DayOfWeekIndexType.Last:
				writer.WriteValue("Last");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
