/*
 * Lets a MonthIntervalPattern be written as its own optional element containing only the interval
 * fields, delegated to an IntervalPatternWriter that has no element name. It exposes WritePattern
 * rather than overriding WriteXml, matching the method it delegates to.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class IntervalOnlyRecurrenceWriter : ElementSerializerBase
	{
		public IntervalOnlyRecurrenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			recurrenceElementBase = IntervalPatternWriter.Create(null, xmlNamespace);
		}

		public static IntervalOnlyRecurrenceWriter Create(string elementName, string xmlNamespace)
		{
			IntervalOnlyRecurrenceWriter writer = NamespacedObjectRegistry.FindObject<IntervalOnlyRecurrenceWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new IntervalOnlyRecurrenceWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public void WritePattern(XmlWriter xmlWriter, MonthIntervalPattern pattern)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The pattern is passed where an IntervalPattern is expected, so only what
			// IntervalPatternWriter reads from an IntervalPattern ends up in the output.
			recurrenceElementBase.WritePattern(xmlWriter, pattern);
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private IntervalPatternWriter recurrenceElementBase;
	}
}
