/*
 * Serializes a YearlyRelativePattern into an optional wrapper element. RecurrenceWriter picks it,
 * under the name RelativeYearlyRecurrence, when the pattern's runtime type is exactly
 * YearlyRelativePattern.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes the base pattern fields followed by DaysOfWeek, DayOfWeekIndex and Month; it uses
	/// NamedXmlElement2, so no Interval is written.
	/// </summary>
	internal class RelativeYearlyRecurrenceWriter : ElementWriter<YearlyRelativePattern>
	{
		public RelativeYearlyRecurrenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// The base writer is looked up with a null element name. The fields it writes
			// therefore have no element of their own and sit inside this writer's wrapper.
			recurrenceElementBase = NamedXmlElement2.FindOrCreate(null, xmlNamespace);
		}

		public static RelativeYearlyRecurrenceWriter Create(string elementName, string xmlNamespace)
		{
			RelativeYearlyRecurrenceWriter writer = NamespacedObjectRegistry.FindObject<RelativeYearlyRecurrenceWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new RelativeYearlyRecurrenceWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, YearlyRelativePattern pattern)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			recurrenceElementBase.WriteElement(xmlWriter, pattern);
			// DaysOfWeek is written as a string taken from DayName, while DayOfWeekIndex and Month
			// are enum values from WeekIndex and Month. The order of these calls is the order of
			// the children.
			ValueWriter.WriteString(xmlWriter, pattern.DayName, "DaysOfWeek", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteEnum(xmlWriter, pattern.WeekIndex, "DayOfWeekIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteEnum(xmlWriter, pattern.Month, "Month", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private NamedXmlElement2 recurrenceElementBase;
	}
}
