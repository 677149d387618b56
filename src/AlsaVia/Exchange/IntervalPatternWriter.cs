/*
 * Writes the fields shared by interval-based patterns: the base fields from a NamedXmlElement2
 * with no element name, then Interval. Pattern writers create it with a null name, so these fields
 * sit inside their own element.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class IntervalPatternWriter : ElementSerializerBase
	{
		public IntervalPatternWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			recurrenceElementBase = NamedXmlElement2.FindOrCreate(null, xmlNamespace);
		}

		public static IntervalPatternWriter Create(string elementName, string xmlNamespace)
		{
			// With a null element name, the key is the namespace followed by a bare slash, because
			// C# concatenation treats null as an empty string. Every unnamed IntervalPatternWriter
			// for one namespace therefore looks up the same key.
			IntervalPatternWriter writer = NamespacedObjectRegistry.FindObject<IntervalPatternWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new IntervalPatternWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public void WritePattern(XmlWriter xmlWriter, IntervalPattern pattern)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			recurrenceElementBase.WriteElement(xmlWriter, pattern);
			ValueWriter.WriteInt(xmlWriter, pattern.Interval, "Interval", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private NamedXmlElement2 recurrenceElementBase;
	}
}
