/*
 * Writes a room's mailbox as an Id element through MailboxSerializer, wrapped in this writer's own
 * element only when it has a name. RoomWriter holds an unnamed instance, so for rooms the Id sits
 * directly inside the Room element.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class RoomReferenceWriter : ElementWriter<RoomListBase>
    {
        private MailboxSerializer mailboxWriter;

        public RoomReferenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static RoomReferenceWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RoomReferenceWriter instance = NamespacedObjectRegistry.FindObject<RoomReferenceWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RoomReferenceWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, RoomListBase room)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null Mailbox writes nothing except the optional wrapper.
            if (room.Mailbox != null)
            {
                this.mailboxWriter = MailboxSerializer.GetOrCreate("Id", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.mailboxWriter.WriteXml(writer, room.Mailbox);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
