/*
 * Writes a DelegateResponseBase. Shared response content comes first, then, if Delegates is not
 * null, an m:ResponseMessages element with one child per DelegateUserEntry written by
 * ResponseMessageSerializer. It derives from ElementSerializerBase rather than ElementWriter and
 * exposes WriteResponse, which the delegate response serializers call with their own response
 * objects.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class ResponseMessagesSerializer2 : ElementSerializerBase 
	{
		private ResponseMessageSerializer2 _rootNodeDef;
		private ResponseMessageSerializer responseMessageSerializer_;

		public ResponseMessagesSerializer2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// Created with a null name so its content sits directly inside this element.
			_rootNodeDef = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static ResponseMessagesSerializer2 GetOrCreate(string elementName, string xmlNamespace)  
		{
			ResponseMessagesSerializer2 serializer = NamespacedObjectRegistry.FindObject<ResponseMessagesSerializer2>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new ResponseMessagesSerializer2(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public void WriteResponse(XmlWriter writer, DelegateResponseBase response) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			_rootNodeDef.WriteContent(writer, response);
			//ResponseMessages
			if (response.Delegates != null) 
			{
				// The prefix "m" is fixed here. An empty Delegates list still writes an empty
				// ResponseMessages element; only null leaves it out.
				writer.WriteStartElement("m", "ResponseMessages", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (DelegateUserEntry entry in response.Delegates) 
				{
					// Looked up once per entry; the field ends up holding the last instance
					// returned.
					responseMessageSerializer_ = ResponseMessageSerializer.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/messages");
					responseMessageSerializer_.WriteXml(writer, entry);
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
