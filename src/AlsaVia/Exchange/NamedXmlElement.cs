/*
 * Returns one shared writer per namespace and element name: GetOrCreate reuses a registered
 * instance or creates and registers a new one. WriteElement then emits an empty element using that
 * namespace's registered prefix.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class NamedXmlElement : ElementSerializerBase
    {
        public NamedXmlElement(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static NamedXmlElement GetOrCreate(string elementName, string xmlNamespace)
        {
            NamedXmlElement element;
            // The lookup key joins namespace and name with a slash; for example, namespace "urn:x"
            // and name "item" give "urn:x/item".
            element = NamespacedObjectRegistry.FindObject<NamedXmlElement>(xmlNamespace + "/" + elementName);
            if (element == null)
            {
                element = new NamedXmlElement(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(element);
            }
            return element;
        }

        public void WriteElement(XmlWriter writer, ItemIdentity itemIdentity)
        {
            // A null name writes nothing at all, and the end tag below uses the same check, so the
            // tags stay balanced.
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
