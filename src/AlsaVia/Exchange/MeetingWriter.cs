/*
 * Writes an AddressEntry as meeting XML. It writes shared position content from an
 * EmailPositionWriter, an optional Attendees list, three strings and optional StartTime and
 * EndTime. Entries feeds Attendees with one EmailUser per KeyValueEntry. Street goes to Location,
 * City to Subject and PostalCode to MeetingString. Instances are cached per namespace and element
 * name through GetOrCreate.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class MeetingWriter : ElementWriter<AddressEntry>
	{
		EmailPositionWriter emailPositionWriter;
		EmailUserWriter emailUserWriter;
		
		public MeetingWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Resolved once here with a null element name, unlike emailUserWriter, which is looked
			// up inside the attendee loop.
			this.emailPositionWriter = EmailPositionWriter.GetOrCreate(null, xmlNamespace);
		}
		
		public static MeetingWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			MeetingWriter instance = NamespacedObjectRegistry.FindObject<MeetingWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new MeetingWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, AddressEntry entry)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            this.emailPositionWriter.WriteXml(writer, entry);
            // Null Entries omits Attendees, while an empty collection still yields an empty
            // t:Attendees element.
            if (entry.Entries != null)
            {
                writer.WriteStartElement("t", "Attendees", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (KeyValueEntry item in entry.Entries)
                {
                    this.emailUserWriter = EmailUserWriter.GetOrCreate("EmailUser", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.emailUserWriter.WriteXml(writer, item);
                }
                writer.WriteEndElement();
            }
            // These three strings follow the attendee list and come before the times, since output
            // order matches call order.
            ValueWriter.WriteNullableString(writer, entry.Street, "Location", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, entry.City, "Subject", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, entry.PostalCode, "MeetingString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Each time has its own flag, so a meeting can carry a start without an end or the
            // reverse. When a flag is false, that element is left out.
            if (entry.IsStartSet)
            {
                ValueWriter.WriteDateTime(writer, entry.StartTime, "StartTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (entry.IsEndSet)
            {
                ValueWriter.WriteDateTime(writer, entry.EndTime, "EndTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
