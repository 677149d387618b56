/*
 * Serializes an EmailEntry as XML: an optional wrapper element, then the Position elements from a
 * shared EmailPositionWriter, then an Address string element in the Exchange types namespace.
 * GetOrCreate caches one writer per namespace and element name.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class AddressEntityWriter : ElementWriter<EmailEntry>
    {
        private EmailPositionWriter emailPositionWriter;

        public AddressEntityWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Fetched once with a null element name and reused for every entry, so the positions
            // go straight into this writer's element with no extra wrapper.
            emailPositionWriter = EmailPositionWriter.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static AddressEntityWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Lookup key example: namespace "urn:x" with element "Entity" gives "urn:x/Entity",
            // and a null element gives "urn:x/".
            AddressEntityWriter writer = NamespacedObjectRegistry.FindObject<AddressEntityWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new AddressEntityWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, EmailEntry entry)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            emailPositionWriter.WriteXml(writer, entry);
            // Runs after the positions, so Address is always the last child.
            ValueWriter.WriteString(writer, entry.Address, "Address", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
