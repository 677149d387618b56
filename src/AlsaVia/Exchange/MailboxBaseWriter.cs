/*
 * Writes an identifier format's Format enum value to XML, wrapped in an element when an element
 * name is set. GetOrCreate reuses a writer from a shared registry, looked up by namespace and
 * element name, and registers a new one when none is found.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange 
{
	internal class MailboxBaseWriter : ElementSerializerBase
    {
        public MailboxBaseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static MailboxBaseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // The lookup key joins namespace and name, e.g. "urn:x" and "Mailbox" give
            // "urn:x/Mailbox".
            MailboxBaseWriter writer = NamespacedObjectRegistry.FindObject<MailboxBaseWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new MailboxBaseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        
        public void WriteXml(XmlWriter xmlWriter, IdFormatBase idFormat)
		{
            // With a null element name, only Format is written, into whatever element the caller
            // has open.
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Format is always written in the Exchange types namespace, whatever XmlNamespace is.
            ValueWriter.WriteEnum(xmlWriter, (Enum) idFormat.Format, "Format", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
