/*
 * Writes the configured element for a Resolution and takes no attributes or children from the
 * argument. The result is an empty element, or nothing at all when ElementName is null. Instances
 * are cached by namespace and element name through GetOrCreate.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class EncryptedSharedFolderDataSerializer : ElementWriter<Resolution> 
	{
		public EncryptedSharedFolderDataSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
		}

		public static EncryptedSharedFolderDataSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			// Uses the same namespace-slash-name key scheme as the other serializers here.
			EncryptedSharedFolderDataSerializer serializer = NamespacedObjectRegistry.FindObject<EncryptedSharedFolderDataSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new EncryptedSharedFolderDataSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, Resolution resolution) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
