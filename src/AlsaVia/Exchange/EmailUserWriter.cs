/*
 * Writes a KeyValueEntry as a Name element holding the key, followed by a UserId element holding
 * the value, both in the Exchange types namespace. TaskSuggestionWriter uses it, under the element
 * name EmailUser, once for each assignee.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class EmailUserWriter : ElementWriter<KeyValueEntry>
    {
        public EmailUserWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        #region Online member(s)

        public static EmailUserWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            EmailUserWriter writer = NamespacedObjectRegistry.FindObject<EmailUserWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new EmailUserWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, KeyValueEntry entry)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Key maps to Name and Value maps to UserId; the order of these two calls sets the
            // order of the child elements.
            ValueWriter.WriteString(writer, entry.Key, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, entry.Value, "UserId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                // Closes the wrapper only when one was opened above.
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
