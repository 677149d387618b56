/*
 * Writes an AcceptSharingInvitationData through a shared ContainerWriter, optionally inside this
 * writer's own element. GetOrCreate returns a registered writer for the namespace and element
 * name, or registers a new one.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class ContainerItemWriter : ElementWriter<AcceptSharingInvitationData>
    {
        private ContainerWriter containerWriter;

        public ContainerItemWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // The container writer is resolved once at construction with a null element name, so
            // its content goes directly into this element.
            containerWriter = ContainerWriter.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static ContainerItemWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Lookup key is the namespace, a slash, then the element name, e.g. "urn:x/Item".
            ContainerItemWriter writer = NamespacedObjectRegistry.FindObject<ContainerItemWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ContainerItemWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, AcceptSharingInvitationData item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            containerWriter.WriteXml(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
