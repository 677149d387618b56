/*
 * Writes a ConversationFlags as up to three boolean children in the messages namespace, followed
 * by Label passed to ValueWriter.PutText. The other writers in this set use the types namespace
 * instead. Each flag member only decides whether a sibling member's value is emitted, and the
 * writer is shared via NamespacedObjectRegistry.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class SearchOptionsWriter : ElementWriter<ConversationFlags>
    {
        public SearchOptionsWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the registered writer for namespace + "/" + elementName, creating and
        /// registering one only on a miss.
        /// </summary>
        public static SearchOptionsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SearchOptionsWriter searchOptionsWriter = NamespacedObjectRegistry.FindObject<SearchOptionsWriter>(xmlNamespace + "/" + elementName);
            if (searchOptionsWriter == null)
            {
                searchOptionsWriter = new SearchOptionsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(searchOptionsWriter);
            }
            return searchOptionsWriter;
        }

        public override void WriteContent(XmlWriter xmlWriter, ConversationFlags conversationFlags)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // IsFlagged gates ResetCache with IsRead as its value, IsForwarded gates
            // ReturnHighlightTerms with IsReplied, and IsArchived gates ReturnDeletedItems with
            // IsUrgent. For example, IsFlagged=false leaves ResetCache out whatever IsRead holds.
            if (conversationFlags.IsFlagged)
            {
                ValueWriter.PutBoolean(xmlWriter, conversationFlags.IsRead, "ResetCache", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
            }
            if (conversationFlags.IsForwarded)
            {
                ValueWriter.PutBoolean(xmlWriter, conversationFlags.IsReplied, "ReturnHighlightTerms", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
            }
            if (conversationFlags.IsArchived)
            {
                ValueWriter.PutBoolean(xmlWriter, conversationFlags.IsUrgent, "ReturnDeletedItems", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
            }
            // Label is written last, after any boolean children and before the wrapper closes, and
            // it has no guard.
            ValueWriter.PutText(xmlWriter, conversationFlags.Label);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
