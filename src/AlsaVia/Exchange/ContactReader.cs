/*
 * Builds a ContactItem2 from a contact element by switching on each child's local name. Scalar
 * children copy their text, or a parsed form of it, into a contact property. List children are
 * walked through a subtree reader and gathered into arrays. Nested structures go to the registered
 * readers for names, email, physical, phone and IM entries, a single recipient, and mailboxes. Any
 * name the switch does not handle is passed to a shared ItemInfoDeserializer, using the same
 * cursor and the same contact. Wherever a parsed value is stored, a paired Has or Is flag is set
 * true after the parse returns.
 */
using System.Xml;
using System.Collections.Generic;


namespace AlsaVia.Exchange {
    /// <summary>
    /// The nested-reader fields are fetched again from their GetOrCreate factories each time their
    /// case runs. Each field therefore holds only the last instance used.
    /// </summary>
    internal class ContactReader : ElementReader<ContactItem2> {
        /// <summary>
        /// Obtained once in the constructor with a null name. The default branch uses it for every
        /// child this reader does not recognise.
        /// </summary>
        ItemInfoDeserializer itemInfoDeserializer;
        CompleteNameReader completeNameReader;
        EmailAddressReader emailAddressReader;
        PhysicalAddressReader physicalAddressReader;
        PhoneNumberReader phoneNumberReader;
		ImAddressReader imAddressReader;
        SingleRecipientReader singleRecipientReader;
        EmailAddressParser emailAddressParser;
        public ContactReader(string elementName)
            : base(elementName) {

            // Fetched with a null element name rather than a real one. Its ReadContent runs on
            // this reader's cursor at the current node, not on a subtree of its own.
            itemInfoDeserializer = ItemInfoDeserializer.GetInstance(null);
        }
        /// <summary>
        /// Returns the ContactReader registered under elementName. If FindElement finds none, it
        /// creates one and registers it so later lookups can reuse it.
        /// </summary>
        public static ContactReader GetOrCreate(string elementName) {
            ContactReader result = ElementObjectRegistry.FindElement<ContactReader>(elementName);
            if (result == null)
            {
                result = (new ContactReader(elementName));
                ElementObjectRegistry.RegisterElement(result);
            }
            return result;
        }
        /// <summary>
        /// Fills the contact the caller supplies, in place. A list property such as EmailAddresses
        /// or PhoneNumbers is assigned only when its container element appears. Otherwise it keeps
        /// its previous value.
        /// </summary>
        public override void ReadContent(XmlReader reader, ContactItem2 contact) {

            if (ReadUntilElement(reader))
                AdvanceReader(reader);

            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    // Element names and target properties pair up per case, not by name. For
                    // example, FileAs is stored in Surname, DisplayName in GivenName, GivenName in
                    // MiddleName, MiddleName in CompanyName, Nickname in JobTitle, CompanyName in
                    // Department, and Surname in PostalCode. Read the case body before assuming
                    // where a value lands.
                    switch (reader.LocalName) {
                        case "FileAs":

                            // A self-closing child such as <FileAs/> has no text node and is
                            // skipped. Otherwise Read moves onto the content, and its Value,
                            // possibly empty, is copied.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string fileAs = reader.Value;
                                contact.Surname = fileAs;
                            }
                            break;
                        case "FileAsMapping":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string fileAsMapping = reader.Value;
                                // HasFileAs is set only after ParseFileAsMapping returns. If the
                                // parser throws, both FileAs and the flag are left as they were.
                                contact.FileAs = FileAsMappingParser.ParseFileAsMapping(fileAsMapping);
                                contact.HasFileAs = true;
                            }
                            break;
                        case "DisplayName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string displayName = reader.Value;
                                contact.GivenName = displayName;
                            }
                            break;
                        case "GivenName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string givenName = reader.Value;
                                contact.MiddleName = givenName;
                            }
                            break;
                        case "Initials":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string initials = reader.Value;
                                contact.Nickname = initials;
                            }
                            break;
                        case "MiddleName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string middleName = reader.Value;
                                contact.CompanyName = middleName;
                            }
                            break;
                        case "Nickname":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string nickname = reader.Value;
                                contact.JobTitle = nickname;
                            }
                            break;
                        case "CompleteName":

                            // The name reader is looked up under the fixed name CompleteName. It
                            // receives a subtree reader limited to this element and its
                            // descendants, so it cannot read past the element's end. Its result
                            // replaces PersonalName as a whole.
                            completeNameReader = CompleteNameReader.GetOrCreate("CompleteName");
                            contact.PersonalName = completeNameReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "CompleteName");
                            break;
                        case "CompanyName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string companyName = reader.Value;
                                contact.Department = companyName;
                            }
                            break;
                        case "EmailAddresses":
                            // The subtree reader covers EmailAddresses and its descendants only.
                            // Each Entry child is parsed by the shared Entry reader over its own
                            // subtree and appended in document order. Other child names are
                            // ignored. For example, two Entry children produce a two-element
                            // array.
                            XmlReader xmlReader_emailAddressesEntry = reader.ReadSubtree();
                            List<EmailAddressEntry> list_emailAddressesEntry = new List<EmailAddressEntry>();

                            while (HasMoreContent(xmlReader_emailAddressesEntry)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    switch (xmlReader_emailAddressesEntry.LocalName) {
                                        case "Entry":
                                            emailAddressReader = EmailAddressReader.GetOrCreate("Entry");
                                            EmailAddressEntry emailAddressEntry = emailAddressReader.CreateAndRead(xmlReader_emailAddressesEntry.ReadSubtree());
                                            list_emailAddressesEntry.Add(emailAddressEntry);
                                            SkipAttributesOfElement(reader, "Entry");
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                // The subtree cursor advances on every pass, whether or not a
                                // child matched. HasMoreContent decides when the subtree is used
                                // up.
                                AdvanceReader(xmlReader_emailAddressesEntry);
                            }
                            // An EmailAddresses element with no Entry children still assigns an
                            // empty array, not null.
                            contact.EmailAddresses = list_emailAddressesEntry.ToArray();
                            break;
                        case "PhysicalAddresses":
                            // Same collection pattern as EmailAddresses, except that each Entry is
                            // parsed by PhysicalAddressReader into a PhysicalAddressEntry.
                            XmlReader xmlReader_physicalAddressesEntry = reader.ReadSubtree();
                            List<PhysicalAddressEntry> list_physicalAddressesEntry = new List<PhysicalAddressEntry>();

                            while (HasMoreContent(xmlReader_physicalAddressesEntry)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    switch (xmlReader_physicalAddressesEntry.LocalName) {
                                        case "Entry":
                                            physicalAddressReader = PhysicalAddressReader.GetOrCreate("Entry");
                                            PhysicalAddressEntry physicalAddress = physicalAddressReader.CreateAndRead(xmlReader_physicalAddressesEntry.ReadSubtree());
                                            list_physicalAddressesEntry.Add(physicalAddress);
                                            SkipAttributesOfElement(reader, "Entry");
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                AdvanceReader(xmlReader_physicalAddressesEntry);
                            }
                            contact.PhysicalAddresses = list_physicalAddressesEntry.ToArray();
                            break;
                        case "PhoneNumbers":
                            // Same collection pattern, except that each Entry is parsed by
                            // PhoneNumberReader. That reader takes the Key attribute and the
                            // entry's text.
                            XmlReader xmlReader_phoneNumbersEntry = reader.ReadSubtree();
                            List<PhoneNumberEntry> list_phoneNumbersEntry = new List<PhoneNumberEntry>();

                            while (HasMoreContent(xmlReader_phoneNumbersEntry)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    switch (xmlReader_phoneNumbersEntry.LocalName) {
                                        case "Entry":
                                            phoneNumberReader = PhoneNumberReader.GetOrCreate("Entry");
                                            PhoneNumberEntry phoneNumberEntry = phoneNumberReader.CreateAndRead(xmlReader_phoneNumbersEntry.ReadSubtree());
                                            list_phoneNumbersEntry.Add(phoneNumberEntry);
                                            SkipAttributesOfElement(reader, "Entry");
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                AdvanceReader(xmlReader_phoneNumbersEntry);
                            }
                            contact.PhoneNumbers = list_phoneNumbersEntry.ToArray();
                            break;
                        case "AssistantName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string assistantName = reader.Value;
                                contact.Office = assistantName;
                            }
                            break;
                        case "Birthday":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string birthday = reader.Value;
                                // Convert.ToDateTime parses with the current culture and throws
                                // FormatException on text it cannot read. HasBirthday is set only
                                // after a successful parse.
                                contact.Birthday = System.Convert.ToDateTime(birthday);
                                contact.HasBirthday = true;
                            }
                            break;
                        case "BusinessHomePage":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string businessHomePage = reader.Value;
                                contact.Profession = businessHomePage;
                            }
                            break;
                        case "Children":
                            // Each String child contributes one value: Read steps from the String
                            // element onto its text node, and that Value is appended. The
                            // collected strings are stored in Assistants, in document order.
                            XmlReader xmlReader_StringsChildren = reader.ReadSubtree();
                            List<string> list_StringsChildren = new List<string>();

                            while (HasMoreContent(xmlReader_StringsChildren)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    switch (xmlReader_StringsChildren.LocalName) {
                                        case "String":
                                            xmlReader_StringsChildren.Read();
                                            string value = xmlReader_StringsChildren.Value;
                                            list_StringsChildren.Add(value);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                AdvanceReader(xmlReader_StringsChildren);
                            }
                            contact.Assistants = list_StringsChildren.ToArray();
                            break;
                        case "Companies":
                            // Same as Children, but the collected strings are stored in Managers.
                            XmlReader xmlReader_StringsCompanies = reader.ReadSubtree();
                            List<string> list_StringsCompanies = new List<string>();

                            while (HasMoreContent(xmlReader_StringsCompanies)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    switch (xmlReader_StringsCompanies.LocalName) {
                                        case "String":
                                            xmlReader_StringsCompanies.Read();
                                            string value = xmlReader_StringsCompanies.Value;
                                            list_StringsCompanies.Add(value);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                AdvanceReader(xmlReader_StringsCompanies);
                            }
                            contact.Managers = list_StringsCompanies.ToArray();
                            break;
                        case "ContactSource":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string contactSource = reader.Value;
                                // ParseContactSource converts the text into Source2. HasSource is
                                // set only once that call returns.
                                contact.Source2 = ContactSourceParser.ParseContactSource(contactSource);
                                contact.HasSource = true;
                            }
                            break;
                        case "Department":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string department = reader.Value;
                                // Department text is stored in Hobby, and Generation text in
                                // Spouse.
                                contact.Hobby = department;
                            }
                            break;
                        case "Generation":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string generation = reader.Value;
                                contact.Spouse = generation;
                            }
                            break;
                        case "ImAddresses":
                            // IM addresses follow the same Entry-list pattern. ImAddressReader
                            // reads each Entry's Key attribute and text into one ImAddressEntry.
                            XmlReader xmlReader_impAddressesEntry = reader.ReadSubtree();
                            List<ImAddressEntry> list_impAddressesEntry = new List<ImAddressEntry>();

                            while (HasMoreContent(xmlReader_impAddressesEntry)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    switch (xmlReader_impAddressesEntry.LocalName) {
                                        case "Entry":
                                            imAddressReader = ImAddressReader.GetOrCreate("Entry");
                                            ImAddressEntry impAddressEntry = imAddressReader.CreateAndRead(xmlReader_impAddressesEntry.ReadSubtree());
                                            list_impAddressesEntry.Add(impAddressEntry);
                                            SkipAttributesOfElement(reader, "Entry");
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                AdvanceReader(xmlReader_impAddressesEntry);
                            }
                            contact.ImAddresses = list_impAddressesEntry.ToArray();
                            break;
                        case "JobTitle":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string jobTitle = reader.Value;
                                contact.Website = jobTitle;
                            }
                            break;
                        case "Manager":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string manager = reader.Value;
                                contact.Notes = manager;
                            }
                            break;
                        case "Mileage":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string mileage = reader.Value;
                                contact.Street = mileage;
                            }
                            break;
                        case "OfficeLocation":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string officeLocation = reader.Value;
                                contact.City = officeLocation;
                            }
                            break;
                        case "PostalAddressIndex":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string postalAddressIndex = reader.Value;
                                // ParsePhysicalAddressIndex converts the text into AddressIndex.
                                // HasAddressIndex is set true only after it returns.
                                contact.AddressIndex = PhysicalAddressIndexParser.ParsePhysicalAddressIndex(postalAddressIndex);
                                contact.HasAddressIndex = true;
                            }
                            break;
                        case "Profession":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string profession = reader.Value;
                                contact.State = profession;
                            }
                            break;
                        case "SpouseName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string spouseName = reader.Value;
                                contact.Country = spouseName;
                            }
                            break;
                        case "Surname":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string surname = reader.Value;
                                contact.PostalCode = surname;
                            }
                            break;
                        case "WeddingAnniversary":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string weddingAnniversary = reader.Value;
                                // Same parse-then-flag order as Birthday: a FormatException from
                                // ToDateTime leaves both Anniversary and HasAnniversary unchanged.
                                contact.Anniversary = System.Convert.ToDateTime(weddingAnniversary);
                                contact.HasAnniversary = true;
                            }
                            break;
                        case "HasPicture":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string hasPicture = reader.Value;
                                // Convert.ToBoolean accepts true or false in any letter case,
                                // ignoring surrounding whitespace, and throws FormatException on
                                // anything else. The parsed value goes to IsFavorite.
                                // IsDistributionList is set true after every successful parse,
                                // even when the text is false.
                                contact.IsFavorite = System.Convert.ToBoolean(hasPicture);
                                contact.IsDistributionList = true;
                            }
                            break;
                        case "PhoneticFullName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string phoneticFullName = reader.Value;
                                contact.Initials = phoneticFullName;
                            }
                            break;
                        case "PhoneticFirstName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string phoneticFirstName = reader.Value;
                                contact.Suffix = phoneticFirstName;
                            }
                            break;
                        case "PhoneticLastName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string phoneticLastName = reader.Value;
                                contact.Title = phoneticLastName;
                            }
                            break;
                        case "Alias":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string alias = reader.Value;
                                contact.Pager = alias;
                            }
                            break;
                        case "Notes":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string notes = reader.Value;
                                contact.Fax = notes;
                            }
                            break;
                        case "Photo":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string pictureBase64 = reader.Value;
                                // FromBase64String decodes the whole text into a byte array.
                                // Invalid Base64 throws FormatException and leaves Photo
                                // unchanged.
                                contact.Photo = System.Convert.FromBase64String(pictureBase64);
                            }
                            break;
                        case "UserSMIMECertificate":
                            // Each Base64Binary child is decoded into its own byte array. The
                            // result stored in Thumbnails holds one array per child, in document
                            // order. A child that is not valid Base64 throws FormatException
                            // before anything is assigned.
                            XmlReader xmlReader_base64BinaryUserSMIMECertificate = reader.ReadSubtree();
                            List<byte[]> list_Base64BinaryUserSMIMECertificate = new List<byte[]>();

                            while (HasMoreContent(xmlReader_base64BinaryUserSMIMECertificate)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    switch (xmlReader_base64BinaryUserSMIMECertificate.LocalName) {
                                        case "Base64Binary":
                                            xmlReader_base64BinaryUserSMIMECertificate.Read();
                                            string userSMIMECertificateBase64 = xmlReader_base64BinaryUserSMIMECertificate.Value;
                                            list_Base64BinaryUserSMIMECertificate.Add(System.Convert.FromBase64String(userSMIMECertificateBase64));
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                AdvanceReader(xmlReader_base64BinaryUserSMIMECertificate);
                            }
                            contact.Thumbnails = list_Base64BinaryUserSMIMECertificate.ToArray();
                            break;
                        case "MSExchangeCertificate":
                            // Same decoding and collection as UserSMIMECertificate, but the arrays
                            // are stored in Certificates.
                            XmlReader xmlReader_base64BinaryMSExchangeCertificate = reader.ReadSubtree();
                            List<byte[]> list_Base64BinaryMSExchangeCertificate = new List<byte[]>();

                            while (HasMoreContent(xmlReader_base64BinaryMSExchangeCertificate)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    switch (xmlReader_base64BinaryMSExchangeCertificate.LocalName) {
                                        case "Base64Binary":
                                            xmlReader_base64BinaryMSExchangeCertificate.Read();
                                            string mSExchangeCertificateBase64 = xmlReader_base64BinaryMSExchangeCertificate.Value;
                                            list_Base64BinaryMSExchangeCertificate.Add(System.Convert.FromBase64String(mSExchangeCertificateBase64));
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                AdvanceReader(xmlReader_base64BinaryMSExchangeCertificate);
                            }
                            contact.Certificates = list_Base64BinaryMSExchangeCertificate.ToArray();
                            break;
						case "DirectoryId":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string directoryId = reader.Value;
                                // DirectoryId text is stored unchanged as a string in
                                // UserSmimeCertificate, with no decoding.
                                contact.UserSmimeCertificate = directoryId;
                            }
                            break;
                        case "ManagerMailbox":
                            // A SingleRecipientReader registered as ManagerMailbox reads this
                            // element's subtree. Its result is assigned to Start.
                            singleRecipientReader = SingleRecipientReader.GetOrCreate("ManagerMailbox");
                            contact.Start = singleRecipientReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "ManagerMailbox");
                            break;
                        case "DirectReports":
                            // Each Mailbox child is turned into a MailboxAddress by
                            // EmailAddressParser over its own subtree. The results are collected
                            // into Members in document order.
                            XmlReader xmlReader_mailboxDirectReports = reader.ReadSubtree();
                            List<MailboxAddress> list_mailboxDirectReports = new List<MailboxAddress>();

                            while (HasMoreContent(xmlReader_mailboxDirectReports)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    switch (xmlReader_mailboxDirectReports.LocalName) {
                                        case "Mailbox":
                                            emailAddressParser = EmailAddressParser.GetOrCreate("Mailbox");
                                            MailboxAddress mailboxDirectReport = emailAddressParser.CreateAndRead(xmlReader_mailboxDirectReports.ReadSubtree());
                                            list_mailboxDirectReports.Add(mailboxDirectReport);
                                            SkipAttributesOfElement(reader, "Mailbox");
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                AdvanceReader(xmlReader_mailboxDirectReports);
                            }
                            contact.Members = list_mailboxDirectReports.ToArray();
                            break;
						default:

							// Any other child goes to the shared ItemInfoDeserializer with the
							// same cursor and the same contact object. Whatever that reader sets
							// on the contact is kept, and the advance below starts from wherever
							// it leaves the cursor.
							itemInfoDeserializer.ReadContent(reader, contact);
							break;	
                    }
                }

                // The outer cursor advances only when HasElementName is true. CanReadElement then
                // decides whether another child is examined.
                if (HasElementName)
                    AdvanceReader(reader);
            }
            while (CanReadElement(reader));
        }
    }
}
