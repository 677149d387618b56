/*
 * Serializes an IdFormatEntry into XML in a fixed order. It writes an optional wrapper element,
 * then the fields handled by the mailbox base writer, then the Id and Mailbox strings, and an
 * IsArchive boolean only when IsConverted is set. Callers get an instance through GetOrCreate,
 * which reuses one from the namespaced registry before building a new one.
 */
using System.Xml;
using System.Xml.Serialization;
using AlsaVia.Exchange;
namespace AlsaVia.Exchange {
    internal class ArchivedMailboxWriter : ElementWriter<IdFormatEntry> {
        
        private MailboxBaseWriter mailboxBaseWriter;
        public ArchivedMailboxWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace) {
            // The base writer is requested with a null element name, so its output goes inside
            // this writer's element rather than into a wrapper of its own.
            this.mailboxBaseWriter = MailboxBaseWriter.GetOrCreate(null, xmlNamespace);
        }
        public static ArchivedMailboxWriter GetOrCreate(string elementName, string xmlNamespace) {
            ArchivedMailboxWriter writer = NamespacedObjectRegistry.FindObject<ArchivedMailboxWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new ArchivedMailboxWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, IdFormatEntry entry) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.mailboxBaseWriter.WriteXml(writer, entry);
            this.ValueWriter.WriteString(writer, entry.Id, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            this.ValueWriter.WriteString(writer, entry.Mailbox, "Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // IsConverted gates the write: when it is false, no IsArchive element appears at all,
            // rather than one holding false.
            if (entry.IsConverted) {
                this.ValueWriter.WriteBoolean(writer, entry.IsEncoded, "IsArchive", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
