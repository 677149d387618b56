/*
 * Writes one PhoneNumberEntry as a Key value followed by the number. ContactWriter uses it under
 * the element name Entry for each phone number of a contact. It holds no state besides the name
 * and namespace passed in.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	class PhoneNumberWriter : ElementWriter<PhoneNumberEntry>
	{
		public PhoneNumberWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		public static PhoneNumberWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			PhoneNumberWriter instance;
			instance = NamespacedObjectRegistry.FindObject<PhoneNumberWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new PhoneNumberWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteContents(XmlWriter writer, PhoneNumberEntry entry)
		{
			// With a null name no wrapper opens and the matching guard below skips the close, so
			// the Key and number go straight into the caller's open element.
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			ValueWriter.WriteEnum(writer, entry.Key, "Key", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			// The number goes through WriteString, a different call from the named Key element above.
			ValueWriter.WriteString(writer, entry.Number);
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
