/*
 * Writes a RoomList as a named element whose content comes from an unnamed RoomReferenceWriter.
 * RoomsResponseWriter uses it for each entry of its Rooms list.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class RoomWriter : ElementWriter<RoomList>
    {
        private RoomReferenceWriter referenceWriter;

        public RoomWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // Passing a null name makes the reference writer emit only the Id child, so the output
            // is Room > Id rather than Room > wrapper > Id.
            this.referenceWriter = RoomReferenceWriter.GetOrCreate(null, xmlNamespace);
        }

        public static RoomWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RoomWriter instance = NamespacedObjectRegistry.FindObject<RoomWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RoomWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, RoomList room)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A RoomList is passed where a RoomListBase is expected, and only its Mailbox ends up
            // in the output.
            this.referenceWriter.WriteXml(writer, room);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
