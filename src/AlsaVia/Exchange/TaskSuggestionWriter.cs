/*
 * Writes a PhoneEntry as a task suggestion: positions from the shared EmailPositionWriter, a
 * TaskString from Number and, when Entries is set, an Assignees list with one EmailUser element
 * per KeyValueEntry. SuggestionsWriter calls it under the name TaskSuggestion for each entry of a
 * data set's PhoneNumbers.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class TaskSuggestionWriter : ElementWriter<PhoneEntry>
    {
        private EmailPositionWriter emailPositionWriter;
        /// <summary>
        /// Not set by the constructor; assigned inside the Assignees loop, so it stays null until
        /// an entry with at least one assignee has been written.
        /// </summary>
        private EmailUserWriter emailUserWriter;

        public TaskSuggestionWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            emailPositionWriter = EmailPositionWriter.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static TaskSuggestionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            TaskSuggestionWriter writer = NamespacedObjectRegistry.FindObject<TaskSuggestionWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new TaskSuggestionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, PhoneEntry entry)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            emailPositionWriter.WriteXml(writer, entry);
            ValueWriter.WriteString(writer, entry.Number, "TaskString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Null Entries omits Assignees, while an empty non-null list still writes an empty
            // Assignees element.
            if (entry.Entries != null)
            {
                // Uses the literal prefix "t" for the Exchange types namespace rather than a
                // registry lookup.
                writer.WriteStartElement("t", "Assignees", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (KeyValueEntry keyValueEntry in entry.Entries)
                {
                    // Fetched on each pass with a fixed name and namespace; after the first pass
                    // this returns the registered instance.
                    emailUserWriter = EmailUserWriter.GetOrCreate("EmailUser", "http://schemas.microsoft.com/exchange/services/2006/types");
                    emailUserWriter.WriteXml(writer, keyValueEntry);
                }
                writer.WriteEndElement();
            }

            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
