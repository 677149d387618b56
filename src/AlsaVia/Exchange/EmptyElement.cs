
/*
 * Writes an XML element with no content. Instances are shared per element name and namespace
 * through a registry, so repeated lookups reuse one object.
 */
namespace AlsaVia.Exchange
{
	internal class EmptyElement : ElementSerializerBase
	{
        public EmptyElement(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Looks up a cached instance under namespace + "/" + name, so "urn:x" and "Empty" give
        /// "urn:x/Empty"; a new instance is built and registered only when that lookup misses.
        /// </summary>
        public static EmptyElement GetOrCreate(string elementName, string xmlNamespace)
        {
            EmptyElement element = NamespacedObjectRegistry.FindObject<EmptyElement>(xmlNamespace + "/" + elementName);
            if (element == null)
            {
                element = new EmptyElement(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(element);
            }
            return element;
        }

        public void WriteEmptyElement(System.Xml.XmlWriter writer, AvailabilityBase availability)
        {
            // If ElementName is null, nothing is written; otherwise the start and end tags are
            // written back to back with nothing between them.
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
