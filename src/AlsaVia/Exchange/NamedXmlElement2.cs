/*
 * Keeps one serializer per element name and namespace in a shared registry, and writes that
 * element with nothing inside it.
 */
namespace AlsaVia.Exchange
{
	internal class NamedXmlElement2 : ElementSerializerBase
	{
		public NamedXmlElement2(string elementName, string namespaceUri) : base(elementName, namespaceUri)
		{
		}

		public static NamedXmlElement2 FindOrCreate(string elementName, string namespaceUri)
		{
			// The lookup key joins the namespace and the name with a slash, so "urn:x" and "Rule"
			// give "urn:x/Rule".
			NamedXmlElement2 element = NamespacedObjectRegistry.FindObject<NamedXmlElement2>(namespaceUri + "/" + elementName);
			if (element == null)
			{
				element = new NamedXmlElement2(elementName, namespaceUri);
				NamespacedObjectRegistry.RegisterObject(element);
			}
			return element;
		}

		public void WriteElement(System.Xml.XmlWriter writer, RecurrencePattern pattern)
		{
			if (base.ElementName != null)
			{
				// When the name is null, neither the start tag nor the end tag is written.
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
