/*
 * Writes an item sync response: the common response content, SyncState from Cursor, an optional
 * IncludesLastItemInRange flag, and an item Changes list, all in the messages namespace. It
 * follows the same steps as FolderSyncResponseWriter, differing in the element names and in using
 * ItemChangesWriter for the list.
 */
using System.Xml;
using System.Xml.Serialization;
using AlsaVia.Exchange;
namespace AlsaVia.Exchange {
    internal class ItemSyncResponseWriter : ElementWriter<ItemsResponse> {
        private ResponseMessageSerializer2 responseMessageSerializer;
        private ItemChangesWriter itemChangesWriter;
        public ItemSyncResponseWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace) {
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }
        public static ItemSyncResponseWriter GetOrCreate(string elementName, string xmlNamespace) {
            ItemSyncResponseWriter writer = NamespacedObjectRegistry.FindObject<ItemSyncResponseWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new ItemSyncResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, ItemsResponse response) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The shared response content is written first, so it comes before SyncState; the
            // order of these calls sets the element order in the output.
            this.responseMessageSerializer.WriteContent(writer, response);
            this.ValueWriter.WriteString(writer, response.Cursor, "SyncState", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // IncludesLastItemInRange is written only when IsComplete is true, and its value is
            // IsTruncated.
            if (response.IsComplete) {
                this.ValueWriter.WriteBoolean(writer, response.IsTruncated, "IncludesLastItemInRange", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // The Changes element is omitted entirely when Items is null.
            if ((response.Items != null)) {
                this.itemChangesWriter = ItemChangesWriter.GetOrCreate("Changes", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.itemChangesWriter.WriteXml(writer, response.Items);
            }
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
