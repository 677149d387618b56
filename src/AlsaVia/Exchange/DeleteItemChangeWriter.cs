/*
 * Writes the Delete entry of an item change list: an optional wrapper element holding at most one
 * ItemId child taken from an ItemReference2. ItemChangesWriter reaches it through GetOrCreate for
 * each Delete entry.
 */
using System.Xml;
using System.Xml.Serialization;
using AlsaVia.Exchange;
namespace AlsaVia.Exchange {
    internal class DeleteItemChangeWriter : ElementWriter<ItemReference2> {

        private ItemIdWriter itemIdWriter;
        public DeleteItemChangeWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace) {
        }
        public static DeleteItemChangeWriter GetOrCreate(string elementName, string xmlNamespace) {
            // The lookup key joins the namespace and the element name with a slash; a null element
            // name leaves the key ending in the slash.
            DeleteItemChangeWriter writer = NamespacedObjectRegistry.FindObject<DeleteItemChangeWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new DeleteItemChangeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, ItemReference2 reference) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // With a null ItemId and a non-null element name, an empty element is written, since
            // nothing else goes inside it.
            if ((reference.ItemId != null)) {
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdWriter.WriteXml(writer, reference.ItemId);
            }
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
