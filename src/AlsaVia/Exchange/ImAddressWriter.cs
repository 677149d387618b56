/*
 * Writes one ImAddressEntry as a Key value plus its address. ContactWriter calls it under the name
 * Entry for each item of a contact's ImAddresses list. It keeps no state besides its name and
 * namespace.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	class ImAddressWriter : ElementWriter<ImAddressEntry>
	{
		public ImAddressWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		public static ImAddressWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			ImAddressWriter instance;
			instance = NamespacedObjectRegistry.FindObject<ImAddressWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new ImAddressWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteContents(XmlWriter writer, ImAddressEntry entry)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// Key goes first, so any wrapper holds the key before the address written below.
			ValueWriter.WriteEnum(writer, entry.Key, "Key", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			// The address goes through WriteString, the same call the phone writer uses for its
			// number.
			ValueWriter.WriteString(writer, entry.Address);
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
