/*
 * Writes an UpdateResponse using only the shared response content from ResponseMessageSerializer2,
 * wrapped in this serializer's element when ElementName is set. Nothing beyond that shared content
 * is written.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class ResponseObjectSerializer : ElementWriter<UpdateResponse> 
	{
		private ResponseMessageSerializer2 _rootNodeDef;

		public ResponseObjectSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// A null name makes the shared writer add no element of its own, so its output becomes
			// this element's whole content.
			_rootNodeDef = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static ResponseObjectSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			ResponseObjectSerializer serializer = NamespacedObjectRegistry.FindObject<ResponseObjectSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new ResponseObjectSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, UpdateResponse response) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			_rootNodeDef.WriteContent(writer, response);
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
