/*
 * Writes an AddressList: an optional wrapper, its Location (a PostalLocation) as a Value element
 * through PhoneNumberSerializer, then its strings as Attribution elements inside Attributions.
 * Serializers are shared per namespace and element name through the registry.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttributedPhoneNumberSerializer: ElementWriter<AddressList>
	{
		/// <summary>
		/// Reassigned only when Location is non-null; otherwise it keeps the instance from an
		/// earlier write.
		/// </summary>
		private PhoneNumberSerializer phoneNumberSerializer;
	
		public AttributedPhoneNumberSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static AttributedPhoneNumberSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// A null elementName still forms a key, because concatenation treats null as empty:
			// "ns" and null give "ns/".
			AttributedPhoneNumberSerializer serializer = NamespacedObjectRegistry.FindObject<AttributedPhoneNumberSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new AttributedPhoneNumberSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, AddressList list)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Without a Location the Value element is left out and the Attributions block, if any,
			// comes first.
			if(list.Location != null)
			{
				phoneNumberSerializer = PhoneNumberSerializer.GetOrCreate("Value", "http://schemas.microsoft.com/exchange/services/2006/types");
				phoneNumberSerializer.WriteXml(writer, list.Location);
			}
	
			if(list.Values != null)
			{
				writer.WriteStartElement("t", "Attributions", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach(string attribution in list.Values)
					ValueWriter.WriteString(writer, attribution, "Attribution", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
	
				// Attributions is closed before the wrapper, so the nesting stays balanced.
				writer.WriteEndElement();
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
