/*
 * Serializes one MailboxSearchEntry as a DiscoverySearchConfiguration element in the types
 * namespace. DiscoverySearchResponse calls it for each entry in its Mailboxes list. WriteContent
 * opens the optional wrapper and writes SearchId and SearchQuery from Address and DisplayName. It
 * then writes a SearchableMailboxes list, passing each folder to the SearchableMailbox writer.
 * Last come InPlaceHoldIdentity, ManagedByOrganization and Language, taken from Error, Status and
 * Message. Instances come from NamespacedObjectRegistry through GetOrCreate.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DiscoverySearchConfiguration : ElementWriter<MailboxSearchEntry>
	{
		/// <summary>
		/// Holds the SearchableMailbox writer that WriteContent fetched most recently. It is
		/// reassigned on every loop pass and is null until the first non-null Folders list is
		/// written.
		/// </summary>
		SearchableMailbox searchableMailboxWriter;

		public DiscoverySearchConfiguration(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		/// <summary>
		/// Looks up the registry with the key namespace + "/" + elementName; for example, the types
		/// namespace with "DiscoverySearchConfiguration" gives
		/// ".../2006/types/DiscoverySearchConfiguration". On a miss it constructs a writer and
		/// passes it to RegisterObject before returning it.
		/// </summary>
		public static DiscoverySearchConfiguration GetOrCreate(string elementName, string xmlNamespace)
		{
			DiscoverySearchConfiguration instance = NamespacedObjectRegistry.FindObject<DiscoverySearchConfiguration>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new DiscoverySearchConfiguration(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, MailboxSearchEntry entry)
		{
			// With a null ElementName no wrapper is opened, and the children go straight into
			// whatever element the caller has open. The matching check at the end keeps start and
			// end elements balanced.
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			ValueWriter.WriteString(writer, entry.Address, "SearchId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, entry.DisplayName, "SearchQuery", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			// A null Folders list leaves out SearchableMailboxes entirely. An empty list still
			// writes an empty SearchableMailboxes element.
			if (entry.Folders != null)
			{
				writer.WriteStartElement("t", "SearchableMailboxes", "http://schemas.microsoft.com/exchange/services/2006/types");

				foreach (MailboxFolderEntry folder in entry.Folders) {
					searchableMailboxWriter = SearchableMailbox.GetOrCreate("SearchableMailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
					searchableMailboxWriter.WriteContent(writer, folder);
				}

				writer.WriteEndElement();
			}

			ValueWriter.WriteString(writer, entry.Error, "InPlaceHoldIdentity", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, entry.Status, "ManagedByOrganization", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, entry.Message, "Language", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
