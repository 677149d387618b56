/*
 * Writes a tracking property as a Name and a Value element, optionally inside a wrapper. Create
 * caches the writer per namespace and element name.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class TrackingPropertyWriter : ElementWriter<AliasEntry2>
    {
        public TrackingPropertyWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        public static TrackingPropertyWriter Create(string elementName, string xmlNamespace)
        {
            // The key is the namespace, a slash and the element name. The "TrackingPropertyType"
            // request from the error writer maps to one instance.
            TrackingPropertyWriter instance = NamespacedObjectRegistry.FindObject<TrackingPropertyWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new TrackingPropertyWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Writes a name/value pair, taking Name from Alias and Value from Address.
        /// </summary>
        public override void WriteXml(XmlWriter writer, AliasEntry2 property)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Both children are passed to ValueWriter even when null, Name before Value.
            ValueWriter.WriteNullableString(writer, property.Alias, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, property.Address, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                // Closes the wrapper only when one was opened above.
                writer.WriteEndElement();
            }
        }
    }
}
