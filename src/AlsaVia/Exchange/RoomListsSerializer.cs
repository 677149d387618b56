/*
 * Writes a RoomResponse: shared response content, then, when Rooms is not null, an m:RoomLists
 * element holding one t:Address child per MailboxAddress, each written by MailboxSerializer.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class RoomListsSerializer : ElementWriter<RoomResponse> 
	{
		private ResponseMessageSerializer2 _rootNodeDef;
		private MailboxSerializer mailboxSerializer_;

		public RoomListsSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// A null name lets the shared content merge into this element ahead of RoomLists.
			_rootNodeDef = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static RoomListsSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			RoomListsSerializer serializer = NamespacedObjectRegistry.FindObject<RoomListsSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new RoomListsSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, RoomResponse response) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			_rootNodeDef.WriteContent(writer, response);
			//RoomLists
			if (response.Rooms != null) 
			{
				// The "m" prefix is fixed here rather than taken from XmlNamespaceRegistry as the
				// outer element's prefix is. An empty Rooms list still gives an empty RoomLists
				// element.
				writer.WriteStartElement("m", "RoomLists", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (MailboxAddress address in response.Rooms) 
				{
					// Each address is written under the name "Address" in the types namespace; two
					// rooms give two Address children.
					mailboxSerializer_ = MailboxSerializer.GetOrCreate("Address", "http://schemas.microsoft.com/exchange/services/2006/types");
					mailboxSerializer_.WriteXml(writer, address);
				}
				writer.WriteEndElement();
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
