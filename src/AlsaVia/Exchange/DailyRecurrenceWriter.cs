/*
 * Serializes a WeeklyPattern as an optional wrapper containing only the shared interval fields,
 * taken from an IntervalPatternWriter with no element name. RecurrenceWriter uses it under the
 * name DailyRecurrence.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DailyRecurrenceWriter : ElementWriter<WeeklyPattern>
	{
		public DailyRecurrenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			recurrenceElementBase = IntervalPatternWriter.Create(null, xmlNamespace);
		}

		public static DailyRecurrenceWriter Create(string elementName, string xmlNamespace)
		{
			// Under the element name DailyRecurrence, the lookup key is the namespace followed by
			// /DailyRecurrence.
			DailyRecurrenceWriter writer = NamespacedObjectRegistry.FindObject<DailyRecurrenceWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new DailyRecurrenceWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, WeeklyPattern pattern)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The whole body is the interval writer's output; this writer adds only the wrapper.
			recurrenceElementBase.WritePattern(xmlWriter, pattern);
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private IntervalPatternWriter recurrenceElementBase;
	}
}
