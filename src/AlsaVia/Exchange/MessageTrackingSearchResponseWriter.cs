/*
 * Serializes a message tracking search response. It writes the common response content, then
 * Diagnostics, MessageTrackingSearchResults, ExecutedSearchScope, Errors and Properties in that
 * order. Each list is written only when its collection is non-null, and each item goes through a
 * child writer cached per namespace and element name. The response's Errors, Entries, Cursor,
 * Lists and Aliases feed those elements in turn.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class MessageTrackingSearchResponseWriter : ElementWriter<RecipientAliasResponse>
    {
        /// <summary>
        /// Built once per instance with a null name, so the shared content is written without an
        /// extra wrapper.
        /// </summary>
        private ResponseMessageSerializer2 responseMessageSerializer;
        /// <summary>
        /// These three fields are reassigned inside each loop and keep only the writer fetched most
        /// recently.
        /// </summary>
        private MessageTrackingSearchResultWriter resultWriter;
        private TrackingErrorWriter errorWriter;
        private TrackingPropertyWriter propertyWriter;

        public MessageTrackingSearchResponseWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        public static MessageTrackingSearchResponseWriter Create(string elementName, string xmlNamespace)
        {
            // The key is the namespace, a slash and the element name. A writer made for one
            // namespace is not reused for another.
            MessageTrackingSearchResponseWriter instance = NamespacedObjectRegistry.FindObject<MessageTrackingSearchResponseWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new MessageTrackingSearchResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, RecipientAliasResponse response)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The shared response content must come before Diagnostics so that the elements stay
            // in order.
            this.responseMessageSerializer.WriteContent(writer, response);
            // The Errors strings become the Diagnostics list, one String element per entry in list
            // order.
            if (response.Errors != null)
            {
                writer.WriteStartElement("m", "Diagnostics", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (string value in response.Errors)
                {
                    ValueWriter.WriteNullableString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // Entries becomes MessageTrackingSearchResults. A null collection leaves out the
            // wrapper, while an empty one writes it empty.
            if (response.Entries != null)
            {
                writer.WriteStartElement("m", "MessageTrackingSearchResults", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (RecipientAliasEntry result in response.Entries)
                {
                    // Results are written in the types namespace, while their wrapper element is
                    // in the messages namespace.
                    this.resultWriter = MessageTrackingSearchResultWriter.Create("MessageTrackingSearchResult", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.resultWriter.WriteXml(writer, result);
                }
                writer.WriteEndElement();
            }
            // ExecutedSearchScope is written between the result list and Errors, and Cursor is
            // passed on even when it is null.
            ValueWriter.WriteNullableString(writer, response.Cursor, "ExecutedSearchScope", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // The Lists collection becomes Errors, placed after ExecutedSearchScope and before
            // Properties.
            if (response.Lists != null)
            {
                writer.WriteStartElement("m", "Errors", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (AliasList error in response.Lists)
                {
                    this.errorWriter = TrackingErrorWriter.Create("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.errorWriter.WriteXml(writer, error);
                }
                writer.WriteEndElement();
            }
            // The Aliases collection becomes Properties, the last child before the wrapper is
            // closed.
            if (response.Aliases != null)
            {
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
                // Closes the wrapper only when the name was non-null, matching the start call.
                writer.WriteEndElement();
            }
        }
    }
}
