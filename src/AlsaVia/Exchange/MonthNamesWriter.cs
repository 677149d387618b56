/*
 * Writes a month as its English name, January through December, on an XmlWriter the caller has
 * positioned inside an element or attribute. One switch maps the twelve cases, and anything else
 * throws.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MonthNamesWriter
	{
		public static void WriteMonthNames(XmlWriter writer, MonthNamesType value)
		{
			MonthNamesType monthNamesType = value;
			switch (monthNamesType)
			{
			// Matching is on the enum member, so how the members are numbered does not affect
			// which name is written.
			case MonthNamesType.January:
				writer.WriteValue("January");
				return;
			case MonthNamesType.February:
				writer.WriteValue("February");
				return;
			case MonthNamesType.March:
				writer.WriteValue("March");
				return;
			case MonthNamesType.April:
				writer.WriteValue("April");
				return;
			case MonthNamesType.May:
				writer.WriteValue("May");
				return;
			case MonthNamesType.June:
				writer.WriteValue("June");
				return;
			case MonthNamesType.July:
				writer.WriteValue("July");
				return;
			case MonthNamesType.August:
				writer.WriteValue("August");
				return;
			case MonthNamesType.September:
				writer.WriteValue("September");
				return;
			case MonthNamesType.October:
				writer.WriteValue("October");
				return;
			case MonthNamesType.November:
				writer.WriteValue("November");
				return;
			case MonthNamesType.December:
				writer.WriteValue("December");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
