/*
 * Writes a ContactItem by passing it to an ObjectNameItemWriter's WriteObjectName, optionally
 * inside its own element. ContainerEntryWriter and ContainerItemWriter use it with a null element
 * name.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class ContainerWriter: ElementWriter<ContactItem>
    {
        ObjectNameItemWriter objectNameWriter;

        public ContainerWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Obtained with Create and a null element name, so the object-name output is not
            // wrapped a second time.
            objectNameWriter = ObjectNameItemWriter.Create(null, xmlNamespace);
        }

        #region Online member(s)

        public static ContainerWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ContainerWriter writer = NamespacedObjectRegistry.FindObject<ContainerWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ContainerWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, ContactItem item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace),ElementName, XmlNamespace);
            }
            // The only content this writer adds; without an ElementName the output is just the
            // object-name content.
            objectNameWriter.WriteObjectName(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
