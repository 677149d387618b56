/*
 * Writes a CalendarEntryBase as the full message content from a nameless MessageWriter, then adds
 * a ReferenceItemId element when Sender2 is non-null. The occurrence writers reach the message and
 * item elements through this writer.
 */
using System.Xml.Schema;
using System.Xml;
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    class ReferenceItemWriter : ElementSerializerBase
    {
        MessageWriter messageWriter = null;
        ItemIdWriter itemIdWriter;

        public ReferenceItemWriter(string elementName, string elementNamespace)
            : base(elementName, elementNamespace)
        {
            // Building this writer builds the nameless MessageWriter, which in turn builds the
            // nameless ItemWriter, so the whole chain exists once the constructor returns.
            messageWriter = MessageWriter.Create(null, elementNamespace);
        }

        public static ReferenceItemWriter Create(string elementName, string elementNamespace)
        {
            ReferenceItemWriter result = NamespacedObjectRegistry.FindObject<ReferenceItemWriter>(elementNamespace + "/" + elementName);
            if (result == null)
            {
                result = new ReferenceItemWriter(elementName, elementNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        public void WriteReferenceItem(XmlWriter writer, CalendarEntryBase entry)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            messageWriter.WriteXml(writer, entry);
            // ReferenceItemId follows every message and item element, so it is the last child this
            // writer adds.
            if (entry.Sender2 != null)
            {
                itemIdWriter = ItemIdWriter.GetOrCreate("ReferenceItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                itemIdWriter.WriteXml(writer, entry.Sender2);
            }
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
