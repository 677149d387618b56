/*
 * Writes a FolderNameIdentity: an optional wrapper, content from a CachedXmlElement base
 * serializer, then the FolderName string as Id with NameOnly options. The base serializer is
 * fetched once per instance, and instances are shared through the registry.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class FolderIdentitySerializer: ElementWriter<FolderNameIdentity>
	{
		/// <summary>
		/// Set in the constructor under a null element name, so it is ready before the first write.
		/// </summary>
		private CachedXmlElement baseSerializer;
	
		public FolderIdentitySerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
			baseSerializer = CachedXmlElement.GetOrCreate(null, xmlNamespace);
		}
	
		public static FolderIdentitySerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			FolderIdentitySerializer serializer = NamespacedObjectRegistry.FindObject<FolderIdentitySerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new FolderIdentitySerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, FolderNameIdentity identity)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Base content goes out before Id, which keeps this order in the output.
			baseSerializer.WriteElement(writer, identity);
			ValueWriter.WriteString(writer, identity.FolderName, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
