/*
 * Writes one MailboxFolderEntry as a searchable mailbox with seven types-namespace children, in a
 * fixed order and with no null guards in this method. DiscoverySearchConfiguration calls it for
 * each folder, inside SearchableMailboxes. The two boolean children, IsExternalMailbox and
 * IsMembershipGroup, come from IsIncluded and IsHidden; the other five are strings.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SearchableMailbox : ElementWriter<MailboxFolderEntry>
	{
		public SearchableMailbox(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		/// <summary>
		/// The registry key is namespace + "/" + elementName. A miss constructs a new instance,
		/// registers it and returns it.
		/// </summary>
		public static SearchableMailbox GetOrCreate(string elementName, string xmlNamespace)
		{
			SearchableMailbox instance = NamespacedObjectRegistry.FindObject<SearchableMailbox>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new SearchableMailbox(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, MailboxFolderEntry folder)
		{
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			// The mapping is positional: Path feeds Guid, Name feeds PrimarySmtpAddress, Id feeds
			// ExternalEmailAddress, ParentId feeds DisplayName and Type feeds ReferenceId.
			// Changing the output order means moving these calls.
			ValueWriter.WriteString(writer, folder.Path, "Guid", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, folder.Name, "PrimarySmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteBoolean(writer, folder.IsIncluded, "IsExternalMailbox", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, folder.Id, "ExternalEmailAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, folder.ParentId, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteBoolean(writer, folder.IsHidden, "IsMembershipGroup", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, folder.Type, "ReferenceId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
