/*
 * Writes a WeekdayPattern as a relative monthly recurrence element. Create hands out one shared
 * writer per namespace and element name. WriteXml opens the element when a name is set, delegates
 * the base pattern fields and Interval to a shared unnamed IntervalPatternWriter, then appends the
 * two day values.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes the interval fields followed by DaysOfWeek and DayOfWeekIndex, both as enums, for a
	/// WeekdayPattern.
	/// </summary>
	internal class RelativeMonthlyRecurrenceWriter : ElementWriter<WeekdayPattern>
	{
		public RelativeMonthlyRecurrenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// With a null name the lookup key becomes the namespace plus "/", so each writer built
			// in the same namespace reuses this one interval writer.
			recurrenceElementBase = IntervalPatternWriter.Create(null, xmlNamespace);
		}

		public static RelativeMonthlyRecurrenceWriter Create(string elementName, string xmlNamespace)
		{
			// For example, "RelativeMonthlyRecurrence" in namespace N is looked up as
			// "N/RelativeMonthlyRecurrence", and later calls return that registered instance.
			RelativeMonthlyRecurrenceWriter writer = NamespacedObjectRegistry.FindObject<RelativeMonthlyRecurrenceWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new RelativeMonthlyRecurrenceWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, WeekdayPattern pattern)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// Interval is written before the day fields.
			recurrenceElementBase.WritePattern(xmlWriter, pattern);
			ValueWriter.WriteEnum(xmlWriter, pattern.DayOfWeek, "DaysOfWeek", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteEnum(xmlWriter, pattern.WeekIndex, "DayOfWeekIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Closing only under the same condition as the opening keeps the start and end calls
			// paired.
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private IntervalPatternWriter recurrenceElementBase;
	}
}
