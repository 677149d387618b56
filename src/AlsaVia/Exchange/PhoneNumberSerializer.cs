/*
 * Writes a PostalLocation as Number and Type children inside an optional wrapper;
 * AttributedPhoneNumberSerializer fetches it under the name Value.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PhoneNumberSerializer: ElementWriter<PostalLocation>
	{
		public PhoneNumberSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static PhoneNumberSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// Returns the registered instance for this namespace and name, creating one when
			// absent.
			PhoneNumberSerializer serializer = NamespacedObjectRegistry.FindObject<PhoneNumberSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new PhoneNumberSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, PostalLocation location)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Both children are written with no checks, Label as Number first, then Value as Type.
			ValueWriter.WriteString(writer, location.Label, "Number", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, location.Value, "Type", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
