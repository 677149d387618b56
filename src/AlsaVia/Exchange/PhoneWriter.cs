/*
 * Writes a NameEntry as a phone element: positions from the shared EmailPositionWriter, then the
 * string elements OriginalPhoneString, PhoneString and Type. SuggestionsWriter calls it under the
 * name Phone for each entry of a data set's NameParts, inside PhoneNumbers.
 */
#region Using directives

using System;
using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class PhoneWriter : ElementWriter<NameEntry>
    {
        private EmailPositionWriter emailPositionWriter;

        public PhoneWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Resolved once with a null element name, so the positions go directly into this
            // writer's element.
            emailPositionWriter = EmailPositionWriter.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static PhoneWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            PhoneWriter writer = NamespacedObjectRegistry.FindObject<PhoneWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new PhoneWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, NameEntry entry)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Positions come before the three string elements.
            emailPositionWriter.WriteXml(writer, entry);
            // Mapping used here: GivenName goes to OriginalPhoneString, Surname to PhoneString,
            // and MiddleName to Type.
            ValueWriter.WriteString(writer, entry.GivenName, "OriginalPhoneString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, entry.Surname, "PhoneString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, entry.MiddleName, "Type", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
