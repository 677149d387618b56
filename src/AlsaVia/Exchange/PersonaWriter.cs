/*
 * Writes a BusinessEntry as persona XML. It writes shared position content from an
 * EmailPositionWriter, two name strings, four optional lists and a closing ContactString.
 * CompanyName maps to PersonName and JobTitle to BusinessName. Departments maps to PhoneNumbers,
 * with Phone entries from PhoneEntryWriter. Phones maps to Urls, Faxes to EmailAddresses, Pagers
 * to Addresses and Office to ContactString. Each list is skipped when its collection is null;
 * otherwise it is a wrapper with one child per item.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class PersonaWriter : ElementWriter<BusinessEntry>
	{
		EmailPositionWriter emailPositionWriter;
		PhoneEntryWriter phoneEntryWriter;
		
		public PersonaWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Looked up with a null element name and kept for the life of this writer, whereas
			// phoneEntryWriter is fetched inside its loop.
			this.emailPositionWriter = EmailPositionWriter.GetOrCreate(null, xmlNamespace);
		}
		
		public static PersonaWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			PersonaWriter instance = NamespacedObjectRegistry.FindObject<PersonaWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new PersonaWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, BusinessEntry entry)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            this.emailPositionWriter.WriteXml(writer, entry);
            ValueWriter.WriteNullableString(writer, entry.CompanyName, "PersonName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, entry.JobTitle, "BusinessName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Departments entries are full DepartmentEntry objects handed to PhoneEntryWriter. The
            // three lists after it are plain strings, written one element each.
            if (entry.Departments != null)
            {
                writer.WriteStartElement("t", "PhoneNumbers", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (DepartmentEntry item in entry.Departments)
                {
                    this.phoneEntryWriter = PhoneEntryWriter.GetOrCreate("Phone", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.phoneEntryWriter.WriteXml(writer, item);
                }
                writer.WriteEndElement();
            }
            if (entry.Phones != null)
            {
                writer.WriteStartElement("t", "Urls", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (string text in entry.Phones)
                {
                    // Each string is passed to WriteNullableString as is, so a null item in the
                    // list reaches that method rather than being filtered here.
                    ValueWriter.WriteNullableString(writer, text, "Url", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            if (entry.Faxes != null)
            {
                writer.WriteStartElement("t", "EmailAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (string text2 in entry.Faxes)
                {
                    ValueWriter.WriteNullableString(writer, text2, "EmailAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            if (entry.Pagers != null)
            {
                writer.WriteStartElement("t", "Addresses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (string text3 in entry.Pagers)
                {
                    ValueWriter.WriteNullableString(writer, text3, "Address", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // ContactString comes last, after all four lists, because output order follows call
            // order.
            ValueWriter.WriteNullableString(writer, entry.Office, "ContactString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
