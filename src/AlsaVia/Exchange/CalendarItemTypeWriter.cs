/*
 * Turns a calendar item kind into one of four fixed strings and writes it as text on an XmlWriter
 * whose element or attribute the caller has opened.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class CalendarItemTypeWriter
	{
		public static void WriteCalendarItemType(XmlWriter writer, CalendarItemTypeType value)
		{
			CalendarItemTypeType calendarItemTypeType = value;
			switch (calendarItemTypeType)
			{
			case CalendarItemTypeType.Single:
				writer.WriteValue("Single");
				return;
			case CalendarItemTypeType.Occurrence:
				writer.WriteValue("Occurrence");
				return;
			case CalendarItemTypeType.Exception:
				writer.WriteValue("Exception");
				return;
			case CalendarItemTypeType.RecurringMaster:
				writer.WriteValue("RecurringMaster");
				return;
			default:
				// Values outside the four cases throw here, before the writer is touched, so no
				// partial text is written.
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
