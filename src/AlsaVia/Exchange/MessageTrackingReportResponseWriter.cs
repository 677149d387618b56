/*
 * Serializes a message tracking report response. It writes the common response content first, then
 * an optional MessageTrackingReport, then Diagnostics strings, Errors and Properties. The list
 * wrappers are in the messages namespace and their children in the types namespace. Each nested
 * writer comes from a cached factory keyed by namespace and element name, so one instance serves
 * every item of a list. A list is skipped only when it is null; an empty list still produces its
 * empty wrapper element.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class MessageTrackingReportResponseWriter : ElementWriter<RecipientListResponse>
    {
        private ResponseMessageSerializer2 responseMessageSerializer;
        /// <summary>
        /// These three fields are reassigned right before each use inside WriteXml. They keep only
        /// the last writer fetched, and nothing else in this class reads them.
        /// </summary>
        private MessageTrackingReportWriter reportWriter;
        private TrackingErrorWriter errorWriter;
        private TrackingPropertyWriter propertyWriter;

        public MessageTrackingReportResponseWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // With a null name, the shared response serializer writes only the common response
            // content inside this element.
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        public static MessageTrackingReportResponseWriter Create(string elementName, string xmlNamespace)
        {
            // The key is the namespace, a slash and the element name. Two writers are shared only
            // when both parts match.
            MessageTrackingReportResponseWriter instance = NamespacedObjectRegistry.FindObject<MessageTrackingReportResponseWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new MessageTrackingReportResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, RecipientListResponse response)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The common response fields have to come first, before any tracking-specific
            // children.
            this.responseMessageSerializer.WriteContent(writer, response);
            // A null Group leaves out the report entirely. Otherwise the whole Group goes to the
            // report writer, which opens its own MessageTrackingReport element.
            if (response.Group != null)
            {
                this.reportWriter = MessageTrackingReportWriter.Create("MessageTrackingReport", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.reportWriter.WriteXml(writer, response.Group);
            }
            if (response.Errors != null)
            {
                // Diagnostics is in the messages namespace, but each String inside it is in the
                // types namespace.
                writer.WriteStartElement("m", "Diagnostics", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Each entry, including a null one, is passed to ValueWriter as it is, which
                // decides how to represent it.
                foreach (string value in response.Errors)
                {
                    ValueWriter.WriteNullableString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // The Lists collection fills the Errors element, with one error writer call per item,
            // in list order.
            if (response.Lists != null)
            {
                writer.WriteStartElement("m", "Errors", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (AliasList error in response.Lists)
                {
                    // The empty element name builds a registry key that ends in a slash, and that
                    // key is separate from the one used with a null name.
                    this.errorWriter = TrackingErrorWriter.Create("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.errorWriter.WriteXml(writer, error);
                }
                writer.WriteEndElement();
            }
            if (response.Aliases != null)
            {
                // Properties is closed only after all entries are written, so every name/value
                // pair from the property writer sits inside it.
                writer.WriteStartElement("m", "Properties", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (AliasEntry2 property in response.Aliases)
                {
                    this.propertyWriter = TrackingPropertyWriter.Create("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.propertyWriter.WriteXml(writer, property);
                }
                writer.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                // Closes the wrapper opened at the top, and only when one was opened.
                writer.WriteEndElement();
            }
        }
    }
}
