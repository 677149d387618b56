/*
 * Writes one DelegateUserEntry: shared response content from a namespace-level
 * ResponseMessageSerializer2, then a DelegateUser child when the entry has one. It is the
 * per-entry writer that ResponseMessagesSerializer2 calls inside its ResponseMessages loop.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class ResponseMessageSerializer : ElementWriter<DelegateUserEntry> 
	{
		private ResponseMessageSerializer2 _rootNodeDef;
		private DelegateUserSerializer delegateUserSerializer_;

		public ResponseMessageSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// A null name lets the shared content merge into this element instead of opening
			// another.
			_rootNodeDef = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static ResponseMessageSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			ResponseMessageSerializer serializer = NamespacedObjectRegistry.FindObject<ResponseMessageSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new ResponseMessageSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, DelegateUserEntry entry) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			_rootNodeDef.WriteContent(writer, entry);
			//DelegateUser
			if (entry.DelegateUser != null) 
			{
				// The DelegateUser element is named in the messages namespace, while
				// DelegateUserSerializer writes its inner children in the types namespace.
				delegateUserSerializer_ = DelegateUserSerializer.GetOrCreate("DelegateUser", "http://schemas.microsoft.com/exchange/services/2006/messages");
				delegateUserSerializer_.WriteXml(writer, entry.DelegateUser);
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
