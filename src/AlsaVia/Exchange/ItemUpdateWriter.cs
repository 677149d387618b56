/*
 * Writes an EmptyGrouping as an item update holding nothing beyond the shared content from
 * ItemUpdateBaseWriter. It is wrapped in an outer element only when an element name was given.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ItemUpdateWriter : ElementWriter<EmptyGrouping>
    {
        
        private ItemUpdateBaseWriter baseWriter;

        public ItemUpdateWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            // Fetched with a null element name, so WriteContent adds no wrapper of its own.
            // ItemWrapperWriter embeds the same base writer the same way.
            baseWriter = ItemUpdateBaseWriter.GetOrCreate(null, xmlNamespace);
        }

        public static ItemUpdateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemUpdateWriter writer = NamespacedObjectRegistry.FindObject<ItemUpdateWriter>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new ItemUpdateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, EmptyGrouping grouping)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            baseWriter.WriteContent(xmlWriter, grouping);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
