/*
 * Writes a ContactItem2 as a contact element. A general ItemWriter first writes the shared item
 * children, and contact fields follow in a fixed order. Scalar strings go straight to ValueWriter,
 * while nested structures such as the complete name and manager mailbox go to dedicated writers.
 * Each list is wrapped in a named container whose children come from a per-entry writer or from
 * ValueWriter. Sub-writers other than the item writer are fetched at the point of use and kept in
 * fields, so those fields hold whatever the latest call fetched.
 */
using System;
using System.Diagnostics;
using System.Xml;

namespace AlsaVia.Exchange
{
	class ContactWriter : ElementWriter<ContactItem2>
	{
		/// <summary>
		/// Created in the constructor with no element name, so the item's children are written
		/// inline. All other writer fields start null and are set only when WriteContents reaches
		/// them.
		/// </summary>
		ItemWriter itemWriter;
		CompleteNameWriter completeNameWriter;
		EmailAddressWriter emailAddressWriter;
		PhysicalAddressWriter physicalAddressWriter;
		PhoneNumberWriter phoneNumberWriter;
		ImAddressWriter imAddressWriter;
		SenderSerializer senderSerializer;

		MailboxSerializer mailboxSerializer;
		public ContactWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			itemWriter = ItemWriter.Create(null, xmlNamespace);
		}
		public static ContactWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			ContactWriter instance;
			// For elementName "Entry" and namespace N, the lookup key is "N/Entry".
			instance = NamespacedObjectRegistry.FindObject<ContactWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new ContactWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteContents(XmlWriter writer, ContactItem2 contact)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The item writer runs before any contact-specific call, so the general item children
			// come first inside the contact element.
			itemWriter.WriteXml(writer, contact);
			ValueWriter.WriteNullableString(writer, contact.Surname, "FileAs", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// The enum is written only when HasFileAs is true; a false flag drops the element even
			// if FileAs holds a value.
			if (contact.HasFileAs)
			{
				ValueWriter.WriteEnum(writer, contact.FileAs, "FileAsMapping", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// Plain strings go through WriteNullableString one per line. Each line alone decides
			// which property feeds which element name and where that element falls in the
			// sequence.
			ValueWriter.WriteNullableString(writer, contact.GivenName, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.MiddleName, "GivenName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.Nickname, "Initials", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.CompanyName, "MiddleName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.JobTitle, "Nickname", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Fetched only when PersonalName exists. CompleteNameWriter opens its own element
			// whenever its ElementName is non-null, and here it is requested with the name
			// CompleteName.
			if (contact.PersonalName != null)
			{
				completeNameWriter = CompleteNameWriter.GetOrCreate("CompleteName", "http://schemas.microsoft.com/exchange/services/2006/types");
				completeNameWriter.WriteContents(writer, contact.PersonalName);
			}
			ValueWriter.WriteNullableString(writer, contact.Department, "CompanyName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (contact.EmailAddresses != null)
			{
				// A null list writes no container, while a non-null empty list still writes an
				// empty EmailAddresses element. The prefix "t" is fixed here rather than looked up
				// as the outer element's prefix is.
				writer.WriteStartElement("t", "EmailAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (EmailAddressEntry emailAddress in contact.EmailAddresses)
				{
					// The lookup runs once per entry and returns the writer for the name Entry,
					// which wraps each address in its own Entry element.
					emailAddressWriter = EmailAddressWriter.GetOrCreate("Entry", "http://schemas.microsoft.com/exchange/services/2006/types");
					emailAddressWriter.WriteContents(writer, emailAddress);
				}
				writer.WriteEndElement();
			}
			if (contact.PhysicalAddresses != null)
			{
				writer.WriteStartElement("t", "PhysicalAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (PhysicalAddressEntry physicalAddress in contact.PhysicalAddresses)
				{
					physicalAddressWriter = PhysicalAddressWriter.GetOrCreate("Entry", "http://schemas.microsoft.com/exchange/services/2006/types");
					physicalAddressWriter.WriteContents(writer, physicalAddress);
				}
				writer.WriteEndElement();
			}
			if (contact.PhoneNumbers != null)
			{
				// Same container pattern as the email list: null skips, empty gives an empty
				// wrapper, and each number becomes one Entry element.
				writer.WriteStartElement("t", "PhoneNumbers", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (PhoneNumberEntry phoneNumber in contact.PhoneNumbers)
				{
					phoneNumberWriter = PhoneNumberWriter.GetOrCreate("Entry", "http://schemas.microsoft.com/exchange/services/2006/types");
					phoneNumberWriter.WriteContents(writer, phoneNumber);
				}
				writer.WriteEndElement();
			}
			ValueWriter.WriteNullableString(writer, contact.Office, "AssistantName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Birthday is written only when HasBirthday is true; the DateTime value alone never
			// triggers output.
			if (contact.HasBirthday)
			{
				ValueWriter.WriteDateTime(writer, contact.Birthday, "Birthday", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteNullableString(writer, contact.Profession, "BusinessHomePage", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (contact.Assistants != null)
			{
				// Each string of the list becomes its own String child. The container is written
				// for any non-null list, including an empty one.
				writer.WriteStartElement("t", "Children", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string child in contact.Assistants)
				{
					ValueWriter.WriteNullableString(writer, child, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (contact.Managers != null)
			{
				writer.WriteStartElement("t", "Companies", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string company in contact.Managers)
				{
					ValueWriter.WriteNullableString(writer, company, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (contact.HasSource)
			{
				ValueWriter.WriteEnum(writer, contact.Source2, "ContactSource", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteNullableString(writer, contact.Hobby, "Department", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.Spouse, "Generation", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (contact.ImAddresses != null)
			{
				writer.WriteStartElement("t", "ImAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (ImAddressEntry imAddress in contact.ImAddresses)
				{
					imAddressWriter = ImAddressWriter.GetOrCreate("Entry", "http://schemas.microsoft.com/exchange/services/2006/types");
					imAddressWriter.WriteContents(writer, imAddress);
				}
				writer.WriteEndElement();
			}
			ValueWriter.WriteNullableString(writer, contact.Website, "JobTitle", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.Notes, "Manager", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.Street, "Mileage", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.City, "OfficeLocation", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// PostalAddressIndex follows the same flag rule: with HasAddressIndex false there is
			// no element, whatever AddressIndex holds.
			if (contact.HasAddressIndex)
			{
				ValueWriter.WriteEnum(writer, contact.AddressIndex, "PostalAddressIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteNullableString(writer, contact.State, "Profession", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.Country, "SpouseName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.PostalCode, "Surname", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (contact.HasAnniversary)
			{
				ValueWriter.WriteDateTime(writer, contact.Anniversary, "WeddingAnniversary", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// The boolean tested and the boolean written are separate properties: IsFavorite is
			// emitted only when IsDistributionList is true.
			if (contact.IsDistributionList)
			{
				ValueWriter.WriteBoolean(writer, contact.IsFavorite, "HasPicture", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteNullableString(writer, contact.Initials, "PhoneticFullName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.Suffix, "PhoneticFirstName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.Title, "PhoneticLastName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.Pager, "Alias", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteNullableString(writer, contact.Fax, "Notes", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Photo is passed without a guard, so WriteBytes is called for every contact,
			// including one whose photo is null.
			ValueWriter.WriteBytes(writer, contact.Photo, "Photo", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (contact.Thumbnails != null)
			{
				// Each byte array in Thumbnails becomes one Base64Binary child inside this
				// container; the certificate list below follows the same pattern.
				writer.WriteStartElement("t", "UserSMIMECertificate", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (byte[] certificate in contact.Thumbnails)
				{
					ValueWriter.WriteBytes(writer, certificate, "Base64Binary", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (contact.Certificates != null)
			{
				writer.WriteStartElement("t", "MSExchangeCertificate", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (byte[] certificate in contact.Certificates)
				{
					ValueWriter.WriteBytes(writer, certificate, "Base64Binary", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			ValueWriter.WriteNullableString(writer, contact.UserSmimeCertificate, "DirectoryId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// The manager mailbox is written only when Start is non-null, through a serializer
			// fetched with GetCached rather than GetOrCreate.
			if (contact.Start != null)
			{
				senderSerializer = SenderSerializer.GetCached("ManagerMailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
				senderSerializer.WriteXml(writer, contact.Start);
			}
			if (contact.Members != null)
			{
				// Each member becomes one Mailbox element inside DirectReports, written by a
				// serializer looked up on every iteration.
				writer.WriteStartElement("t", "DirectReports", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (MailboxAddress directReport in contact.Members)
				{
					mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
					mailboxSerializer.WriteXml(writer, directReport);
				}
				writer.WriteEndElement();
			}
			// Matches the guarded start at the top, so the contact element is closed only if it
			// was opened.
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
