/*
 * Writes a ForwardItemData by wrapping the output of a shared BodyItemWriter in this writer's
 * element when it has a name. The writer is cached per namespace and element name through
 * GetOrCreate.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class BodyItemEntryWriter : ElementWriter<ForwardItemData>
    {
        BodyItemWriter bodyItemWriter;

        public BodyItemEntryWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // A null element name keeps the body writer from adding its own element around the
            // item and body content.
            bodyItemWriter = BodyItemWriter.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static BodyItemEntryWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Only on a miss is a new writer constructed and passed to RegisterObject; a hit
            // returns the stored instance.
            BodyItemEntryWriter writer = NamespacedObjectRegistry.FindObject<BodyItemEntryWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new BodyItemEntryWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, ForwardItemData item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            bodyItemWriter.WriteXml(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
