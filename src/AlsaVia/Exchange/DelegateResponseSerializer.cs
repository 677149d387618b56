/*
 * Writes an AddDelegateResponse by wrapping, when an element name is set, the output of a
 * ResponseMessagesSerializer2 shared for the same namespace. GetOrCreate caches one instance per
 * namespace and element name in NamespacedObjectRegistry.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class DelegateResponseSerializer : ElementWriter<AddDelegateResponse> 
	{
		private ResponseMessagesSerializer2 responseMessagesSerializer_;

		public DelegateResponseSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// A null name means the delegated writer opens no element of its own, so its output
			// sits directly inside this serializer's element.
			responseMessagesSerializer_ = ResponseMessagesSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static DelegateResponseSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			DelegateResponseSerializer serializer = NamespacedObjectRegistry.FindObject<DelegateResponseSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new DelegateResponseSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, AddDelegateResponse response) 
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
