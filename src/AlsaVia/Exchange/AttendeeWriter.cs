/*
 * Serializes an Attendee as an optional wrapper element holding the mailbox and then the response
 * details. Each child is written only when the attendee has it. CalendarItemWriter uses this
 * writer, with the element name Attendee, once for each entry of its three attendee lists.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttendeeWriter : ElementWriter<Attendee>
	{
		public AttendeeWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static AttendeeWriter Create(string elementName, string xmlNamespace)
		{
			AttendeeWriter writer = NamespacedObjectRegistry.FindObject<AttendeeWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new AttendeeWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, Attendee attendee)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			if (attendee.Mailbox != null)
			{
				// The mailbox writer is looked up again on every call that has a mailbox. The
				// field holds only the most recent lookup.
				mailboxElementBase = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
				mailboxElementBase.WriteXml(xmlWriter, attendee.Mailbox);
			}
			// Presence is decided by the Has flags, not by the values. An unset ResponseType or
			// time is left out entirely instead of being written with whatever value the property
			// holds.
			if (attendee.HasResponded)
			{
				ValueWriter.WriteEnum(xmlWriter, attendee.ResponseType, "ResponseType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (attendee.HasLastResponseTime)
			{
				ValueWriter.WriteDateTime(xmlWriter, attendee.LastResponseTime, "LastResponseTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (attendee.HasProposedStart)
			{
				ValueWriter.WriteDateTime(xmlWriter, attendee.ProposedStart, "ProposedStart", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (attendee.HasProposedEnd)
			{
				ValueWriter.WriteDateTime(xmlWriter, attendee.ProposedEnd, "ProposedEnd", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private MailboxSerializer mailboxElementBase;
	}
}
