/*
 * Serializes a RelativeDatePattern as an optional wrapper holding the shared interval fields, then
 * DaysOfWeek and FirstDayOfWeek. RecurrenceWriter uses it for the WeeklyRecurrence element.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class WeeklyRecurrenceWriter : ElementWriter<RelativeDatePattern>
	{
		public WeeklyRecurrenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// With a null name, the interval writer adds no element of its own, so its fields
			// precede the day fields directly inside this wrapper.
			recurrenceElementBase = IntervalPatternWriter.Create(null, xmlNamespace);
		}

		public static WeeklyRecurrenceWriter Create(string elementName, string xmlNamespace)
		{
			WeeklyRecurrenceWriter writer = NamespacedObjectRegistry.FindObject<WeeklyRecurrenceWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new WeeklyRecurrenceWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, RelativeDatePattern pattern)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			recurrenceElementBase.WritePattern(xmlWriter, pattern);
			// Both day fields are plain strings taken from the pattern's Name and Value. They are
			// written without any check here.
			ValueWriter.WriteString(xmlWriter, pattern.Name, "DaysOfWeek", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(xmlWriter, pattern.Value, "FirstDayOfWeek", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private IntervalPatternWriter recurrenceElementBase;
	}
}
