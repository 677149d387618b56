/*
 * Writes a RemoveDelegateResponse by wrapping, when an element name is set, the output of a
 * ResponseMessagesSerializer2 shared for the same namespace. GetOrCreate caches one instance per
 * namespace and element name in NamespacedObjectRegistry.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class DelegateMessageResponseSerializer : ElementWriter<RemoveDelegateResponse> 
	{
		private ResponseMessagesSerializer2 responseMessagesSerializer_;

		public DelegateMessageResponseSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// A null name means the delegated writer opens no element of its own, so its output
			// sits directly inside this serializer's element.
			responseMessagesSerializer_ = ResponseMessagesSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static DelegateMessageResponseSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			DelegateMessageResponseSerializer serializer = NamespacedObjectRegistry.FindObject<DelegateMessageResponseSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new DelegateMessageResponseSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, RemoveDelegateResponse response) 
		{
			// With a null ElementName no wrapper is written and the content lands in whatever
			// element the caller has open.
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			responseMessagesSerializer_.WriteResponse(writer, response);
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
