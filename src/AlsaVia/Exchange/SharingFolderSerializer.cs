/*
 * Writes an EmptyResponse using only the shared response content from ResponseMessageSerializer2,
 * wrapped in this serializer's element when ElementName is set. Nothing beyond that shared content
 * is written.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class SharingFolderSerializer : ElementWriter<EmptyResponse> 
	{
		private ResponseMessageSerializer2 _rootNodeDef;

		public SharingFolderSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// A null name makes the shared writer add no element of its own, so its output becomes
			// this element's whole content.
			_rootNodeDef = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static SharingFolderSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			SharingFolderSerializer serializer = NamespacedObjectRegistry.FindObject<SharingFolderSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new SharingFolderSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, EmptyResponse response) 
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
