/*
 * Writes a ContactDataSet as up to seven list elements in the Exchange types namespace, each
 * holding one child per entry of a collection on the data set. The mapping is fixed:
 * EmailAddresses to Addresses/AddressEntity, PhysicalAddresses to
 * MeetingSuggestions/MeetingSuggestion, PhoneNumbers to TaskSuggestions/TaskSuggestion,
 * ImAddresses to EmailAddresses/EmailAddressEntity, BusinessDetails to Contacts/Contact, WebSites
 * to Urls/UrlEntity, and NameParts to PhoneNumbers/Phone. Each child writer comes from its cached
 * GetOrCreate and is stored in a field.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class SuggestionsWriter : ElementWriter<ContactDataSet>
    {
        /// <summary>
        /// The constructor sets none of these child-writer fields; each is assigned only inside its
        /// loop, so it stays null until an entry of that kind has been written.
        /// </summary>
        private AddressEntityWriter addressEntityWriter;
        private MeetingWriter meetingWriter;
        private TaskSuggestionWriter taskSuggestionWriter;
        private EmailAddressWriter2 emailAddressWriter;
        private PersonaWriter personaWriter;
        private UrlEntryWriter urlEntryWriter;
        private PhoneWriter phoneWriter;

        /// <summary>
        /// No child writers are resolved here; they are looked up during WriteXml.
        /// </summary>
        public SuggestionsWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        #region Online member(s)

        public static SuggestionsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SuggestionsWriter writer = NamespacedObjectRegistry.FindObject<SuggestionsWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new SuggestionsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, ContactDataSet dataSet)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }

            // A null collection omits its list element entirely, but an empty non-null one still
            // writes it with no children, so an empty EmailAddresses gives an empty Addresses
            // element.
            if (dataSet.EmailAddresses != null)
            {
                // List elements take the literal prefix "t" instead of asking
                // XmlNamespaceRegistry, as this writer's own wrapper does.
                writer.WriteStartElement("t", "Addresses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (EmailEntry emailEntry in dataSet.EmailAddresses)
                {
                    // Looked up again on every pass with the same name and namespace; after the
                    // first pass this returns the registered instance.
                    addressEntityWriter = AddressEntityWriter.GetOrCreate("AddressEntity", "http://schemas.microsoft.com/exchange/services/2006/types");
                    addressEntityWriter.WriteXml(writer, emailEntry);
                }
                writer.WriteEndElement();
            }
            if (dataSet.PhysicalAddresses != null)
            {
                // List names differ from collection names here: physical address entries are
                // written under MeetingSuggestions.
                writer.WriteStartElement("t", "MeetingSuggestions", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressEntry addressEntry in dataSet.PhysicalAddresses)
                {
                    meetingWriter = MeetingWriter.GetOrCreate("MeetingSuggestion", "http://schemas.microsoft.com/exchange/services/2006/types");
                    meetingWriter.WriteXml(writer, addressEntry);
                }
                writer.WriteEndElement();
            }
            if (dataSet.PhoneNumbers != null)
            {
                // The data set's PhoneNumbers go to TaskSuggestions, while the PhoneNumbers list
                // element further down comes from NameParts.
                writer.WriteStartElement("t", "TaskSuggestions", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (PhoneEntry phoneEntry in dataSet.PhoneNumbers)
                {
                    taskSuggestionWriter = TaskSuggestionWriter.GetOrCreate("TaskSuggestion", "http://schemas.microsoft.com/exchange/services/2006/types");
                    taskSuggestionWriter.WriteXml(writer, phoneEntry);
                }
                writer.WriteEndElement();
            }
            if (dataSet.ImAddresses != null)
            {
                // ImAddresses fill the EmailAddresses list, while the EmailAddresses collection
                // went under Addresses above.
                writer.WriteStartElement("t", "EmailAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (ImEntry imEntry in dataSet.ImAddresses)
                {
                    emailAddressWriter = EmailAddressWriter2.GetOrCreate("EmailAddressEntity", "http://schemas.microsoft.com/exchange/services/2006/types");
                    emailAddressWriter.WriteXml(writer, imEntry);
                }
                writer.WriteEndElement();
            }
            if (dataSet.BusinessDetails != null)
            {
                writer.WriteStartElement("t", "Contacts", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (BusinessEntry businessEntry in dataSet.BusinessDetails)
                {
                    personaWriter = PersonaWriter.GetOrCreate("Contact", "http://schemas.microsoft.com/exchange/services/2006/types");
                    personaWriter.WriteXml(writer, businessEntry);
                }
                writer.WriteEndElement();
            }
            if (dataSet.WebSites != null)
            {
                writer.WriteStartElement("t", "Urls", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (WebSiteEntry webSiteEntry in dataSet.WebSites)
                {
                    urlEntryWriter = UrlEntryWriter.GetOrCreate("UrlEntity", "http://schemas.microsoft.com/exchange/services/2006/types");
                    urlEntryWriter.WriteXml(writer, webSiteEntry);
                }
                writer.WriteEndElement();
            }
            // The seven lists always appear in this fixed order, and only the non-null ones are
            // written.
            if (dataSet.NameParts != null)
            {
                writer.WriteStartElement("t", "PhoneNumbers", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameEntry nameEntry in dataSet.NameParts)
                {
                    phoneWriter = PhoneWriter.GetOrCreate("Phone", "http://schemas.microsoft.com/exchange/services/2006/types");
                    phoneWriter.WriteXml(writer, nameEntry);
                }
                writer.WriteEndElement();
            }
            // Closes the wrapper only when one was opened, so a null ElementName leaves just the
            // lists.
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
