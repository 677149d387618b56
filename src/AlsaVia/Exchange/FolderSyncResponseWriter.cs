/*
 * Writes a folder sync response message. It writes the common response content from
 * ResponseMessageSerializer2, then SyncState from Cursor, an optional IncludesLastFolderInRange
 * flag, and the folder Changes list. These children go into the messages namespace rather than the
 * types namespace.
 */
using System.Xml;
using System.Xml.Serialization;
using AlsaVia.Exchange;
namespace AlsaVia.Exchange {
    internal class FolderSyncResponseWriter : ElementWriter<ChoiceResponse> {
        private ResponseMessageSerializer2 responseMessageSerializer;
        private FolderChangesWriter folderChangesWriter;
        public FolderSyncResponseWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace) {
            // Created once per writer with a null element name, so the shared response content is
            // written directly inside this writer's element.
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }
        public static FolderSyncResponseWriter GetOrCreate(string elementName, string xmlNamespace) {
            FolderSyncResponseWriter writer = NamespacedObjectRegistry.FindObject<FolderSyncResponseWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new FolderSyncResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, ChoiceResponse response) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.responseMessageSerializer.WriteContent(writer, response);
            this.ValueWriter.WriteString(writer, response.Cursor, "SyncState", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // IsComplete gates the flag, while the flag's value comes from IsTruncated; when
            // IsComplete is false the element is left out.
            if (response.IsComplete) {
                this.ValueWriter.WriteBoolean(writer, response.IsTruncated, "IncludesLastFolderInRange", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // Changes is written only when Choices is non-null; a ChoiceList whose Values is null
            // still produces an empty Changes element, because that child writer always has an
            // element name.
            if ((response.Choices != null)) {
                this.folderChangesWriter = FolderChangesWriter.GetOrCreate("Changes", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.folderChangesWriter.WriteXml(writer, response.Choices);
            }
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
