/*
 * Writes a DictionaryEntry as an element with an optional DictionaryKey child and an optional
 * DictionaryValue child. Both are produced by DictionaryObjectSerializer instances cached under
 * those two names in the types namespace. One field holds whichever of the two instances was
 * fetched last.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class DictionaryEntrySerializer : ElementWriter<DictionaryEntry> 
	{
		private DictionaryObjectSerializer dictionaryObjectSerializer_;

		public DictionaryEntrySerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
		}

		public static DictionaryEntrySerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			DictionaryEntrySerializer serializer = NamespacedObjectRegistry.FindObject<DictionaryEntrySerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new DictionaryEntrySerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, DictionaryEntry entry) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			//DictionaryKey
			if (entry.Key != null) 
			{
				// The key needs only a non-null check to be written.
				dictionaryObjectSerializer_ = DictionaryObjectSerializer.GetOrCreate("DictionaryKey", "http://schemas.microsoft.com/exchange/services/2006/types");
				dictionaryObjectSerializer_.WriteXml(writer, entry.Key);
			}
			//DictionaryValue
			if (entry.Value != null && entry.Value.GetType() == typeof(DictionaryValue)) 
			{
				// Reached only when the value's runtime type is exactly DictionaryValue, so a null
				// value or an instance of a derived type is skipped.
				dictionaryObjectSerializer_ = DictionaryObjectSerializer.GetOrCreate("DictionaryValue", "http://schemas.microsoft.com/exchange/services/2006/types");
				dictionaryObjectSerializer_.WriteXml(writer, entry.Value);
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
