/*
 * Writes a ReplyToItemData through a shared BodyItemWriter, optionally inside its own element.
 * GetOrCreate returns the writer registered for a namespace and element name, creating it the
 * first time.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class BodyItemSummaryWriter : ElementWriter<ReplyToItemData>
    {
        BodyItemWriter bodyItemWriter;

        public BodyItemSummaryWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // The body writer is resolved when this writer is constructed and is then reused for
            // every item written.
            bodyItemWriter = BodyItemWriter.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static BodyItemSummaryWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            BodyItemSummaryWriter writer = NamespacedObjectRegistry.FindObject<BodyItemSummaryWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new BodyItemSummaryWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, ReplyToItemData item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // All content, item part and optional NewBodyContent, comes from the body writer; this
            // class adds only the wrapper.
            bodyItemWriter.WriteXml(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
