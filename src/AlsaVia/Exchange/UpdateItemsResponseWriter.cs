/*
 * Serializes an update-items response. Base response content from an unnamed
 * ResponseMessageSerializer2 comes first. It is followed by an m:UpdatedItemIds list holding one
 * ItemId element per entry of ItemIds, written by ItemIdWriter in the types namespace.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class UpdateItemsResponseWriter : ElementWriter<ItemIdResponse>
    {
        private ResponseMessageSerializer2 baseWriter;

        private ItemIdWriter itemIdWriter;

        public UpdateItemsResponseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        public static UpdateItemsResponseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            UpdateItemsResponseWriter instance = NamespacedObjectRegistry.FindObject<UpdateItemsResponseWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new UpdateItemsResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ItemIdResponse response)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseWriter.WriteContent(writer, response);
            // A null ItemIds omits UpdatedItemIds, while an empty array writes it with no
            // children.
            if (response.ItemIds != null)
            {
                writer.WriteStartElement("m", "UpdatedItemIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Entries are EmailAddress objects and are passed straight to ItemIdWriter, in
                // array order.
                EmailAddress[] array = response.ItemIds;
                for (int i = 0; i < array.Length; i++)
                {
                    EmailAddress itemId = array[i];
                    this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.itemIdWriter.WriteXml(writer, itemId);
                }
                writer.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
