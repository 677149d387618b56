/*
 * Serializes a MonthlyPattern into an optional wrapper element. RecurrenceWriter chooses this
 * writer, under the element name AbsoluteYearlyRecurrence, when a recurrence pattern's runtime
 * type is exactly MonthlyPattern.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes the base pattern fields, DayOfMonth and Month; it uses NamedXmlElement2 directly, so
	/// no Interval is written.
	/// </summary>
	internal class AbsoluteYearlyRecurrenceWriter : ElementWriter<MonthlyPattern>
	{
		public AbsoluteYearlyRecurrenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			recurrenceElementBase = NamedXmlElement2.FindOrCreate(null, xmlNamespace);
		}

		public static AbsoluteYearlyRecurrenceWriter Create(string elementName, string xmlNamespace)
		{
			// The registry key is the namespace, a slash and the element name. The call from
			// RecurrenceWriter therefore looks up the namespace followed by
			// /AbsoluteYearlyRecurrence, and a miss builds and registers a new writer.
			AbsoluteYearlyRecurrenceWriter writer = NamespacedObjectRegistry.FindObject<AbsoluteYearlyRecurrenceWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new AbsoluteYearlyRecurrenceWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, MonthlyPattern pattern)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The XmlWriter emits children in the order of these calls, so the base fields come
			// before DayOfMonth and Month.
			recurrenceElementBase.WriteElement(xmlWriter, pattern);
			ValueWriter.WriteInt(xmlWriter, pattern.DayOfMonth, "DayOfMonth", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteEnum(xmlWriter, pattern.Month, "Month", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private NamedXmlElement2 recurrenceElementBase;
	}
}
