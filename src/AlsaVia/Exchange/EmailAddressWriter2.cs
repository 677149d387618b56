/*
 * Writes an ImEntry as XML: content from a shared EmailPositionWriter, then the entry's Handle as
 * an EmailAddress element, optionally wrapped in this writer's own element. GetOrCreate returns
 * the instance registered for a namespace and element name, and creates and registers one on first
 * use.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class EmailAddressWriter2 : ElementWriter<ImEntry>
	{
		EmailPositionWriter emailPositionWriter;
		
		public EmailAddressWriter2(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Looked up once, with a null element name, and reused for every entry this writer
			// handles.
			this.emailPositionWriter = EmailPositionWriter.GetOrCreate(null, xmlNamespace);
		}
		
		public static EmailAddressWriter2 GetOrCreate(String elementName, String xmlNamespace)
		{
			EmailAddressWriter2 instance = NamespacedObjectRegistry.FindObject<EmailAddressWriter2>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new EmailAddressWriter2(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, ImEntry entry)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            // Position content goes before EmailAddress, because XmlWriter emits elements in the
            // order they are called.
            this.emailPositionWriter.WriteXml(writer, entry);
            ValueWriter.WriteNullableString(writer, entry.Handle, "EmailAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
