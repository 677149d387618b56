/*
 * Writes a CancelCalendarItemData by delegating its content to a shared BodyItemWriter, optionally
 * inside this writer's own element. Instances are looked up or registered per namespace and
 * element name through GetOrCreate.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class BodyItemListWriter : ElementWriter<CancelCalendarItemData>
    {
        BodyItemWriter bodyItemWriter;

        public BodyItemListWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // The body writer is resolved once, with a null element name so that its content is
            // written inline.
            bodyItemWriter = BodyItemWriter.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static BodyItemListWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            BodyItemListWriter writer = NamespacedObjectRegistry.FindObject<BodyItemListWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new BodyItemListWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, CancelCalendarItemData item)
        {
            // With a null ElementName the delegated content lands directly in whatever element the
            // caller has open.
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
