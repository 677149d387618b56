/*
 * Writes an AliasEntry: an optional wrapper, base content from CachedXmlElement, then Alias as Id
 * and Domain as ChangeKey, both with NameOnly options. ContactSerializer uses it to write a
 * FolderId.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemIdentitySerializer: ElementWriter<AliasEntry>
	{
		/// <summary>
		/// Fetched once in the constructor under a null element name and shared through the
		/// registry.
		/// </summary>
		private CachedXmlElement baseSerializer;
	
		public ItemIdentitySerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
			baseSerializer = CachedXmlElement.GetOrCreate(null, xmlNamespace);
		}
	
		public static ItemIdentitySerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			ItemIdentitySerializer serializer = NamespacedObjectRegistry.FindObject<ItemIdentitySerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new ItemIdentitySerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, AliasEntry entry)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Base content comes first, then Id, then ChangeKey.
			baseSerializer.WriteElement(writer, entry);
			// Neither Alias nor Domain is null-checked here; both go straight to ValueWriter.
			ValueWriter.WriteString(writer, entry.Alias, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteString(writer, entry.Domain, "ChangeKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
