/*
 * Writes a MemberEntry in a fixed order. Its Role goes out as Key using WriteOptions.NameOnly. A
 * Mailbox element follows through MailboxSerializer when Mailbox is set, then Status when
 * IsStatusSet is true. DistributionListWriter calls this writer under the name "Member" for each
 * entry of a contact's Members list.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class MemberWriter : ElementWriter<MemberEntry>
	{
		/// <summary>
		/// Assigned inside WriteXml only when a member has a mailbox, so it stays null for a writer
		/// whose members never had one.
		/// </summary>
		MailboxSerializer mailboxSerializer;
		
		public MemberWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		
		public static MemberWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			MemberWriter instance = NamespacedObjectRegistry.FindObject<MemberWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new MemberWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, MemberEntry member)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            ValueWriter.WriteNullableString(writer, member.Role, "Key", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (member.Mailbox != null)
            {
                // The serializer is requested under "Mailbox" in the types namespace on each call;
                // GetOrCreate returns the registered instance once one exists.
                this.mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.mailboxSerializer.WriteXml(writer, member.Mailbox);
            }
            // Status is an enum written only when its set flag is true, so an unset status
            // produces no element.
            if (member.IsStatusSet)
            {
                ValueWriter.WriteEnum(writer, member.Status, "Status", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
