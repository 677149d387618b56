/*
 * Writes a UserConfiguration as up to five kinds of children in a fixed order:
 * UserConfigurationName from Identity, ItemId, a Dictionary list, XmlData and BinaryData. The
 * first three are skipped when their source is null and are written by nested writers. The two
 * binary fields are always passed to ValueWriter.WriteBinary. FolderWithNameWriter is obtained
 * through Create, while the other nested writers come from GetOrCreate.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
namespace AlsaVia.Exchange 
{
	internal class UserConfigurationSerializer : ElementWriter<UserConfiguration> 
	{
		private FolderWithNameWriter folderWithNameWriter_;
		private ItemIdWriter itemIdWriter_;
		private DictionaryEntrySerializer dictionaryEntrySerializer_;

		public UserConfigurationSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
		}

		public static UserConfigurationSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			UserConfigurationSerializer serializer = NamespacedObjectRegistry.FindObject<UserConfigurationSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new UserConfigurationSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, UserConfiguration configuration) 
		{
			// With a null ElementName the children are written straight into the caller's open
			// element.
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			//UserConfigurationName
			if (configuration.Identity != null) 
			{
				folderWithNameWriter_ = FolderWithNameWriter.Create("UserConfigurationName", "http://schemas.microsoft.com/exchange/services/2006/types");
				folderWithNameWriter_.WriteXml(writer, configuration.Identity);
			}
			//ItemId
			if (configuration.ItemId != null) 
			{
				// Looked up under the fixed name "ItemId"; the field keeps only the last instance
				// returned.
				itemIdWriter_ = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
				itemIdWriter_.WriteXml(writer, configuration.ItemId);
			}
			//Dictionary
			if (configuration.Dictionary != null) 
			{
				// Dictionary uses the fixed "t" prefix and holds one DictionaryEntry child per
				// entry. An empty dictionary still yields an empty Dictionary element, and null
				// omits it.
				writer.WriteStartElement("t", "Dictionary", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (DictionaryEntry entry in configuration.Dictionary) 
				{
					// Each entry is written by DictionaryEntrySerializer, which skips a value
					// whose runtime type is not exactly DictionaryValue.
					dictionaryEntrySerializer_ = DictionaryEntrySerializer.GetOrCreate("DictionaryEntry", "http://schemas.microsoft.com/exchange/services/2006/types");
					dictionaryEntrySerializer_.WriteXml(writer, entry);
				}
				writer.WriteEndElement();
			}
			//XmlData
			ValueWriter.WriteBinary(writer, configuration.XmlData, "XmlData", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			//BinaryData
			ValueWriter.WriteBinary(writer, configuration.BinaryData, "BinaryData", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
