/*
 * Writes a HoldInfo as HoldId from Id and Query from Name. When Mailboxes is not null it adds a
 * t:MailboxHoldStatuses list with one entry per HoldMailbox. Each entry is written by a
 * MailboxHoldStatus instance obtained under "MailboxHoldStatus", through its WriteContent method
 * rather than WriteXml. MailboxHoldResponseWriter reaches this class via GetOrCreate with the name
 * "MailboxHoldResult".
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class MailboxHoldResultWriter : ElementWriter<HoldInfo>
	{
		/// <summary>
		/// Set during WriteXml, not in the constructor, so it stays null until a hold with a
		/// non-null Mailboxes list is written.
		/// </summary>
		MailboxHoldStatus holdStatusWriter;
		
		public MailboxHoldResultWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		
		public static MailboxHoldResultWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			MailboxHoldResultWriter instance = NamespacedObjectRegistry.FindObject<MailboxHoldResultWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new MailboxHoldResultWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, HoldInfo holdInfo)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            ValueWriter.WriteNullableString(writer, holdInfo.Id, "HoldId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, holdInfo.Name, "Query", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (holdInfo.Mailboxes != null)
            {
                // The "t" prefix is fixed here instead of being taken from XmlNamespaceRegistry,
                // unlike the outer start element.
                writer.WriteStartElement("t", "MailboxHoldStatuses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (HoldMailbox item in holdInfo.Mailboxes)
                {
                    this.holdStatusWriter = MailboxHoldStatus.GetOrCreate("MailboxHoldStatus", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.holdStatusWriter.WriteContent(writer, item);
                }
                writer.WriteEndElement();
            }
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
