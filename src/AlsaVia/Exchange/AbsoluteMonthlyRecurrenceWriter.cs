/*
 * Serializes a DailyPattern as an optional wrapper element. Inside it go the shared interval
 * fields, then a DayOfMonth child whose value is taken from the pattern's DaysInterval. The
 * interval fields come from an IntervalPatternWriter that has no element name, so they sit
 * directly inside this element.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AbsoluteMonthlyRecurrenceWriter : ElementWriter<DailyPattern>
	{
		public AbsoluteMonthlyRecurrenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// A null element name gives a helper whose WritePattern skips its own start and end
			// tags, so its output merges into this writer's element.
			recurrenceElementBase = IntervalPatternWriter.Create(null, xmlNamespace);
		}

		public static AbsoluteMonthlyRecurrenceWriter Create(string elementName, string xmlNamespace)
		{
			AbsoluteMonthlyRecurrenceWriter writer = NamespacedObjectRegistry.FindObject<AbsoluteMonthlyRecurrenceWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new AbsoluteMonthlyRecurrenceWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, DailyPattern pattern)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			recurrenceElementBase.WritePattern(xmlWriter, pattern);
			ValueWriter.WriteInt(xmlWriter, pattern.DaysInterval, "DayOfMonth", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private IntervalPatternWriter recurrenceElementBase;
	}
}
