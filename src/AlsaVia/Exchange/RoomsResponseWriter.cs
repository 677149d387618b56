/*
 * Serializes a room list response. Common response content from an unnamed
 * ResponseMessageSerializer2 comes first. It is followed by an m:Rooms element in the messages
 * namespace holding one Room element, in the types namespace, per RoomList.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class RoomsResponseWriter : ElementWriter<RoomListResponse>
    {
        private ResponseMessageSerializer2 baseWriter;
        private RoomWriter roomWriter;

        public RoomsResponseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // A null element name means the base content is written inline, before the Rooms list.
            this.baseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        public static RoomsResponseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RoomsResponseWriter instance = NamespacedObjectRegistry.FindObject<RoomsResponseWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RoomsResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, RoomListResponse response)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseWriter.WriteContent(writer, response);
            // A null RoomLists omits Rooms, while an empty array writes an empty Rooms element.
            if (response.RoomLists != null)
            {
                writer.WriteStartElement("m", "Rooms", "http://schemas.microsoft.com/exchange/services/2006/messages");
                RoomList[] array = response.RoomLists;
                for (int i = 0; i < array.Length; i++)
                {
                    RoomList room = array[i];
                    // Rooms are written in array order by the RoomWriter obtained for the Room
                    // element.
                    this.roomWriter = RoomWriter.GetOrCreate("Room", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.roomWriter.WriteXml(writer, room);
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
