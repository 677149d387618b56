using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Empty XML element that serializes to a start and end tag only.
    /// </summary>
    internal class ExchangeElement2 : ElementSerializerBase
    {

        /// <summary>
        /// New instance of <see cref="ExchangeElement2"/> with specified <paramref name="elementName"/> and <paramref name="xmlNamespace"/>.
        /// </summary>
        /// <param name="elementName">Element name.</param>
        /// <param name="xmlNamespace">Namespace.</param>
        public ExchangeElement2(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Gets a singleton instance.
        /// </summary>
        /// <param name="elementName">Element name.</param>
        /// <param name="xmlNamespace">Namespace of the element.</param>
        /// <returns>Singleton.</returns>
        public static ExchangeElement2 GetOrCreate(string elementName, string xmlNamespace)
        {
            // The cache key joins namespace and name with "/", so namespace "ns" and name "Item"
            // look up "ns/Item".
            ExchangeElement2 item = NamespacedObjectRegistry.FindObject<ExchangeElement2>(xmlNamespace + "/" + elementName);
            if (item == null)
            {
                item = new ExchangeElement2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(item);
            }

            return item;
        }

        /// <summary>
        /// Serializes data to xml.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        /// <param name="operation">Operation being serialized.</param>
        public void WriteElement(XmlWriter writer, ExchangeOperation operation)
        {
            // When ElementName is null neither tag is written and the element produces no output.
            if (this.ElementName != null)
            {
                // The prefix is taken from the namespace registry, so every element in one
                // namespace is written with the same registered prefix.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            if (this.ElementName != null)
            {
                // No content is written between the two calls, so the element comes out empty.
                writer.WriteEndElement();
            }
        }
    }
}
