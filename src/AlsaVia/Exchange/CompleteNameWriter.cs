/*
 * Writes a PersonalNameParts value as a flat list of ten string children, optionally inside an
 * element named at construction. It holds no sub-writers and no state beyond its name and
 * namespace. ContactWriter obtains it through GetOrCreate under the name CompleteName. Every child
 * goes through WriteNullableString with the same options, in a fixed order that sets the element
 * order of the output.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	class CompleteNameWriter : ElementWriter<PersonalNameParts>
	{
		public CompleteNameWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		public static CompleteNameWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			CompleteNameWriter instance;
			// If FindObject returns an instance it is reused; only a null result builds and
			// registers a new writer.
			instance = NamespacedObjectRegistry.FindObject<CompleteNameWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new CompleteNameWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteContents(XmlWriter writer, PersonalNameParts name)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The property-to-element pairing is set line by line: each line picks one property
			// and one element name. Reordering these lines reorders the output, and changing a
			// name string renames that child.
			ValueWriter.WriteNullableString(writer, name.Title, "Title", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, name.GivenName, "FirstName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, name.MiddleName, "MiddleName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, name.Surname, "LastName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, name.Suffix, "Suffix", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, name.Nickname, "Initials", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, name.Yomi, "FullName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, name.YomiGiven, "Nickname", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, name.YomiSurname, "YomiFirstName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, name.Initials, "YomiLastName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
