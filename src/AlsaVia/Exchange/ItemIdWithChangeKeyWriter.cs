/*
 * Writes a ChangeKeyEntry: the fields handled by the folder id serializer, then ChangeKey as a
 * string element named ItemId, all inside an optional wrapper element.
 */
using System.Xml;
using System.Xml.Serialization;
using AlsaVia.Exchange;
namespace AlsaVia.Exchange {
    internal class ItemIdWithChangeKeyWriter : ElementWriter<ChangeKeyEntry> {
        private FolderIdSerializer folderIdSerializer;
        public ItemIdWithChangeKeyWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace) {
            // Requested with a null element name, so the serializer's output is nested directly in
            // this writer's element, ahead of the ItemId element.
            this.folderIdSerializer = FolderIdSerializer.GetOrCreate(null, xmlNamespace);
        }
        public static ItemIdWithChangeKeyWriter GetOrCreate(string elementName, string xmlNamespace) {
            ItemIdWithChangeKeyWriter writer = NamespacedObjectRegistry.FindObject<ItemIdWithChangeKeyWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new ItemIdWithChangeKeyWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, ChangeKeyEntry entry) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.folderIdSerializer.WriteXml(writer, entry);
            // The value written under the ItemId element name is entry.ChangeKey.
            this.ValueWriter.WriteString(writer, entry.ChangeKey, "ItemId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
