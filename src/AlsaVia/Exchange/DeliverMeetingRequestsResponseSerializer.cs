/*
 * Writes a DelegateMeetingResponse. First comes the shared delegate response output from
 * ResponseMessagesSerializer2. Then, when IsDeliverSet is true, a DeliverMeetingRequests enum
 * child follows in the messages namespace. Both sit inside this serializer's element when it has a
 * name.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class DeliverMeetingRequestsResponseSerializer : ElementWriter<DelegateMeetingResponse> 
	{
		private ResponseMessagesSerializer2 responseMessagesSerializer_;

		public DeliverMeetingRequestsResponseSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// Created with no element name so its output is not wrapped in a second element.
			responseMessagesSerializer_ = ResponseMessagesSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static DeliverMeetingRequestsResponseSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			DeliverMeetingRequestsResponseSerializer serializer = NamespacedObjectRegistry.FindObject<DeliverMeetingRequestsResponseSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new DeliverMeetingRequestsResponseSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, DelegateMeetingResponse response) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			responseMessagesSerializer_.WriteResponse(writer, response);
			//DeliverMeetingRequests
			if (response.IsDeliverSet) 
			{
				// Written after the delegated output, so it is the last child; when IsDeliverSet
				// is false nothing is emitted for it.
				ValueWriter.WriteEnum(writer, response.DeliverMeetingRequests, "DeliverMeetingRequests", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
