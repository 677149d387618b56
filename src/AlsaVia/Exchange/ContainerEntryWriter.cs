/*
 * Writes a SuppressReadReceiptData by delegating to a shared ContainerWriter, which takes it as a
 * ContactItem, and optionally wraps that output in this writer's element. Writers are cached per
 * namespace and element name.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class ContainerEntryWriter : ElementWriter<SuppressReadReceiptData>
    {
        ContainerWriter containerWriter;

        public ContainerEntryWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // The null element name makes the container writer emit its object-name content
            // inline, with no wrapper.
            containerWriter = ContainerWriter.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static ContainerEntryWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ContainerEntryWriter writer = NamespacedObjectRegistry.FindObject<ContainerEntryWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ContainerEntryWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, SuppressReadReceiptData item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // This writer adds nothing but the optional wrapper around the container writer's
            // output.
            containerWriter.WriteXml(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
