/*
 * Writes a SearchItem as a preview item, combining three helper writers with many direct value
 * writes. ItemIdWriter runs twice, once as Id and once as ParentId, with the parent folder written
 * between them by MailboxReference as Mailbox. String, date, size, importance and boolean fields
 * follow, several of them guarded by Is...Set or other flags so that an unset value produces no
 * element. The ExtendedProperties writer closes the item. The order of the calls is the order of
 * the children in the output.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SearchPreviewItem : ElementWriter<SearchItem>
	{
		/// <summary>
		/// Shared by the Id and ParentId writes. After a call it refers to whichever of the two
		/// writers was fetched last.
		/// </summary>
		ItemIdWriter itemIdWriter;
		MailboxReference mailboxWriter;
		ExtendedPropertiesSerializer extendedPropertiesWriter;

		public SearchPreviewItem(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		public static SearchPreviewItem GetOrCreate(string elementName, string xmlNamespace)
		{
			SearchPreviewItem instance = NamespacedObjectRegistry.FindObject<SearchPreviewItem>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new SearchPreviewItem(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, SearchItem item)
		{
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			// Each of the three references is optional. A null one leaves its element out without
			// affecting the rest.
			if (item.ItemId != null)
			{
				itemIdWriter = ItemIdWriter.GetOrCreate("Id", "http://schemas.microsoft.com/exchange/services/2006/types");
				itemIdWriter.WriteXml(writer, item.ItemId);
			}

			if (item.ParentFolder != null)
			{
				mailboxWriter = MailboxReference.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
				mailboxWriter.WriteContent(writer, item.ParentFolder);
			}

			if (item.ParentId != null)
			{
				itemIdWriter = ItemIdWriter.GetOrCreate("ParentId", "http://schemas.microsoft.com/exchange/services/2006/types");
				itemIdWriter.WriteXml(writer, item.ParentId);
			}

			// These five strings are passed to WriteString without a guard, and the mapping is
			// positional: Subject feeds ItemClass, Sender feeds UniqueHash, To feeds SortValue, Cc
			// feeds OwaLink and Bcc feeds Sender.
			ValueWriter.WriteString(writer, item.Subject, "ItemClass", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, item.Sender, "UniqueHash", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, item.To, "SortValue", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, item.Cc, "OwaLink", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, item.Bcc, "Sender", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			// The three string lists become ToRecipients, CcRecipients and BccRecipients, in that
			// order, drawn from Categories, Attachments and Keywords. Each string is written as
			// its own SmtpAddress child. A null list drops the wrapper, while an empty list keeps
			// it.
			if (item.Categories != null)
			{
				writer.WriteStartElement("t", "ToRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");

				foreach (string address in item.Categories)
				{
					ValueWriter.WriteString(writer, address, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}

				writer.WriteEndElement();
			}

			if (item.Attachments != null)
			{
				writer.WriteStartElement("t", "CcRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");

				foreach (string address in item.Attachments)
				{
					ValueWriter.WriteString(writer, address, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}

				writer.WriteEndElement();
			}

			if (item.Keywords != null)
			{
				writer.WriteStartElement("t", "BccRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");

				foreach (string address in item.Keywords)
				{
					ValueWriter.WriteString(writer, address, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}

				writer.WriteEndElement();
			}

			// Date elements appear only when their flag is true. SentTime is written under
			// CreatedTime and CreatedTime under SentTime, so moving these blocks changes which
			// value each element carries.
			if (item.IsSentSet)
				ValueWriter.WriteDateTime(writer, item.SentTime, "CreatedTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (item.IsReceivedSet)
				ValueWriter.WriteDateTime(writer, item.ReceivedTime, "ReceivedTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (item.IsCreatedSet)
				ValueWriter.WriteDateTime(writer, item.CreatedTime, "SentTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			ValueWriter.WriteString(writer, item.Preview, "Subject", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			// Size depends only on IsSizeSet, so a size of zero is still emitted as long as the
			// flag is true.
			if (item.IsSizeSet)
				ValueWriter.WriteLong(writer, item.Size, "Size", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			ValueWriter.WriteString(writer, item.Importance, "Preview", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			// The enum ImportanceChoice is guarded by IsImportanceChoiceSet. The string Importance
			// property was already written above, without a guard, as Preview.
			if (item.IsImportanceChoiceSet)
				ValueWriter.WriteEnum(writer, (Enum)item.ImportanceChoice, "Importance", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			// Read is guarded by IsDraft and HasAttachment by IsFlagged. When a guard is false,
			// the element is omitted whatever IsRead or HasAttachments holds.
			if (item.IsDraft)
				ValueWriter.WriteBoolean(writer, item.IsRead, "Read", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (item.IsFlagged)
				ValueWriter.WriteBoolean(writer, item.HasAttachments, "HasAttachment", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (item.Flag != null)
			{
				// Fetched with GetCached rather than GetOrCreate, and passed the Flag value.
				extendedPropertiesWriter = ExtendedPropertiesSerializer.GetCached("ExtendedProperties", "http://schemas.microsoft.com/exchange/services/2006/types");
				extendedPropertiesWriter.WriteXml(writer, item.Flag);
			}

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
