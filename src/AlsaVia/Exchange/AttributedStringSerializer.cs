/*
 * Writes a NameList as an optional wrapper holding a Value element for list.Name and an
 * Attributions element with one Attribution per entry of list.Values. No child serializer is
 * needed, because every value goes through ValueWriter directly.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttributedStringSerializer: ElementWriter<NameList>
	{
		public AttributedStringSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static AttributedStringSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// Lookup key is namespace, "/" and element name; the instance found is reused for
			// every later write.
			AttributedStringSerializer serializer = NamespacedObjectRegistry.FindObject<AttributedStringSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new AttributedStringSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, NameList list)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Unlike Values, Name has no null check here; it is passed straight to ValueWriter.
			ValueWriter.WriteString(writer, list.Name, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Attributions is written only when Values is non-null; an empty list yields an empty
			// element.
			if(list.Values!=null)
			{
				writer.WriteStartElement("t", "Attributions", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach(string attribution in list.Values)
					ValueWriter.WriteString(writer, attribution, "Attribution", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
				writer.WriteEndElement();
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
