/*
 * Keeps one shared element per namespace and name pair, and writes that element as an empty XML
 * node.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ExchangeElement : ElementSerializerBase
    {
        public ExchangeElement(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }
        public static ExchangeElement GetOrCreate(string elementName, string xmlNamespace)
        {
            // The lookup key joins namespace and name with a slash, so namespace "urn:x" with name
            // "Item" gives "urn:x/Item".
            ExchangeElement element = NamespacedObjectRegistry.FindObject<ExchangeElement>(xmlNamespace + "/" + elementName);
            if (element == null)
            {
                element = new ExchangeElement(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(element);
            }
            return element;
        }

        public void WriteXml(XmlWriter writer, FreeBusyEntry2 entry)
		{
			// Start and end tags are written back to back, so the element is always empty; a null
			// name writes nothing.
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
    }

}
