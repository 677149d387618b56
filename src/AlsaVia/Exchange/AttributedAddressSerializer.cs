/*
 * Writes a PlaceList as XML: an optional wrapper element, the list's Place through a
 * PostalAddressSerializer named Value, then its strings as Attribution elements inside one
 * Attributions element. GetOrCreate keeps instances in NamespacedObjectRegistry keyed by namespace
 * and element name, so WriteXml runs on shared instances whose fields persist between calls.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttributedAddressSerializer: ElementWriter<PlaceList>
	{
		/// <summary>
		/// Reassigned from the registry on every write that has a Place; it only holds the last
		/// instance fetched.
		/// </summary>
		private PostalAddressSerializer postalAddressSerializer;
	
		public AttributedAddressSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static AttributedAddressSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// The key joins namespace and element name, so "ns" and "Value" give "ns/Value".
			AttributedAddressSerializer serializer = NamespacedObjectRegistry.FindObject<AttributedAddressSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new AttributedAddressSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, PlaceList list)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// A null Place writes no Value element at all.
			if(list.Place != null)
			{
				postalAddressSerializer = PostalAddressSerializer.GetOrCreate("Value", "http://schemas.microsoft.com/exchange/services/2006/types");
				postalAddressSerializer.WriteXml(writer, list.Place);
			}
	
			// A null Values skips the block, but an empty list still writes an empty Attributions
			// element.
			if(list.Values != null)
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
