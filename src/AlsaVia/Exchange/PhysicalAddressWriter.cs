/*
 * Writes one PhysicalAddressEntry. ContactWriter calls it under the element name Entry for each
 * address in a contact's PhysicalAddresses list. Key is written with NameOnly options and the five
 * string parts with Default2, in a fixed order that becomes the child order.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	class PhysicalAddressWriter : ElementWriter<PhysicalAddressEntry>
	{
		public PhysicalAddressWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		public static PhysicalAddressWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			PhysicalAddressWriter instance;
			instance = NamespacedObjectRegistry.FindObject<PhysicalAddressWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new PhysicalAddressWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteContents(XmlWriter writer, PhysicalAddressEntry entry)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// Key is written unconditionally and first for every entry.
			ValueWriter.WriteEnum(writer, entry.Key, "Key", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			// Each string part has its own call, and each line pairs one entry property with one
			// element name. Renaming or moving a line changes just that child.
			ValueWriter.WriteNullableString(writer, entry.Street, "Street", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, entry.City, "City", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, entry.State, "State", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, entry.PostalCode, "CountryOrRegion", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, entry.Country, "PostalCode", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
