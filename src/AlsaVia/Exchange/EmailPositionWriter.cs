/*
 * Writes the Positions collection of a ContactEntryBase as a run of Position enum elements,
 * optionally inside its own element. It keeps no state beyond its name and namespace.
 * AddressEntityWriter, PhoneWriter and TaskSuggestionWriter each get a null-named instance so
 * their own fields are preceded by these positions.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class EmailPositionWriter : ElementWriter<ContactEntryBase>
    {
        public EmailPositionWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        #region Online member(s)

        public static EmailPositionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            EmailPositionWriter writer = NamespacedObjectRegistry.FindObject<EmailPositionWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new EmailPositionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, ContactEntryBase entry)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // A null Positions collection yields no Position elements, just like an empty one.
            if (entry.Positions != null)
            {
                foreach (EmailPositionType emailPositionType in entry.Positions)
                {
                    // The runtime type must equal EmailPositionType exactly, so an item of a
                    // derived type is skipped and not written.
                    if (emailPositionType.GetType() == typeof(EmailPositionType))
                    {
                        // One Position element per accepted item in collection order; a value that
                        // appears twice is written twice.
                        ValueWriter.WriteEnum(writer, emailPositionType, "Position", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                    }
                }
            }

            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
