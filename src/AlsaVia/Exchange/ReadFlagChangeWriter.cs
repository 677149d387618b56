/*
 * Writes a ReadFlagChange entry: an optional ItemId child taken from the ItemReferenceState,
 * followed by an IsRead boolean taken from IsPresent. ItemChangesWriter uses it for ReadFlagChange
 * entries.
 */
using System.Xml;
using System.Xml.Serialization;
using AlsaVia.Exchange;
namespace AlsaVia.Exchange {
    internal class ReadFlagChangeWriter : ElementWriter<ItemReferenceState> {
        private ItemIdWriter itemIdWriter;
        public ReadFlagChangeWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace) {
        }
        public static ReadFlagChangeWriter GetOrCreate(string elementName, string xmlNamespace) {
            ReadFlagChangeWriter writer = NamespacedObjectRegistry.FindObject<ReadFlagChangeWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new ReadFlagChangeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, ItemReferenceState state) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null ItemId leaves out the ItemId element, but the IsRead element is still
            // written.
            if ((state.ItemId != null)) {
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdWriter.WriteXml(writer, state.ItemId);
            }
            // Unlike the optional flags in the response writers, IsRead has no gate and is written
            // on every call, after the ItemId.
            this.ValueWriter.WriteBoolean(writer, state.IsPresent, "IsRead", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
