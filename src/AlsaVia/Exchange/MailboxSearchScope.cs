/*
 * Writes one SearchLocation as a search scope: Name as Mailbox, LocationType as the SearchScope
 * enum, then an ExtendedAttributes list. Each SearchValue in that list is passed to
 * ExtendedAttribute. MailboxQuery calls this writer once per location.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MailboxSearchScope : ElementWriter<SearchLocation>
	{
		/// <summary>
		/// Holds the ExtendedAttribute writer last fetched in the loop. It stays null until a
		/// location with a non-null Values list is written.
		/// </summary>
		ExtendedAttribute extendedAttributeWriter;

		public MailboxSearchScope(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		public static MailboxSearchScope GetOrCreate(string elementName, string xmlNamespace)
		{
			MailboxSearchScope instance = NamespacedObjectRegistry.FindObject<MailboxSearchScope>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new MailboxSearchScope(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, SearchLocation location)
		{
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			ValueWriter.WriteString(writer, location.Name, "Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// LocationType is cast to System.Enum so that the shared WriteEnum helper can write
			// it.
			ValueWriter.WriteEnum(writer, (Enum)location.LocationType, "SearchScope", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			// A null Values list leaves out ExtendedAttributes entirely. An empty list writes the
			// element with no children.
			if (location.Values != null)
			{
				writer.WriteStartElement("t", "ExtendedAttributes", "http://schemas.microsoft.com/exchange/services/2006/types");

				foreach (SearchValue value in location.Values)
				{
					extendedAttributeWriter = ExtendedAttribute.GetOrCreate("ExtendedAttribute", "http://schemas.microsoft.com/exchange/services/2006/types");
					extendedAttributeWriter.WriteContent(writer, value);
				}

				writer.WriteEndElement();
			}

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
