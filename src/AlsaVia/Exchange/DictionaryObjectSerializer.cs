/*
 * Writes a DictionaryValue as a Type enum child followed by one Value child per string in Values,
 * in iteration order. When Values is null or empty, only the Type child is written. Instances are
 * cached by namespace and element name through GetOrCreate.
 */
using System.Xml;
using System;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class DictionaryObjectSerializer : ElementWriter<DictionaryValue> 
	{
		public DictionaryObjectSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
		}

		public static DictionaryObjectSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			DictionaryObjectSerializer serializer = NamespacedObjectRegistry.FindObject<DictionaryObjectSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new DictionaryObjectSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, DictionaryValue dictionaryValue) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			//Type
			ValueWriter.WriteEnum(writer, dictionaryValue.ValueType, "Type", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			//Value
			if (dictionaryValue.Values != null) 
			{
				// Each string becomes its own repeated Value element, so a list of three strings
				// gives three Value children after Type.
				foreach (string item in dictionaryValue.Values) 
				{
					if (item.GetType() == typeof(string)) 
					{
						ValueWriter.WriteString(writer, item, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
					}
				}
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
