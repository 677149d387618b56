/*
 * Reads XML elements into in-memory records: meeting and address entries, URLs, instant-message
 * handles, flagged values, rights-management template settings, contacts and their members, and
 * search results that list non-indexable items, failed mailboxes and per-mailbox statistics. Each
 * reader class is tied to one element name, and its GetOrCreate looks the reader up in
 * ElementObjectRegistry by that name, creating and registering it only if none is found. Each
 * ReadContent walks the reader node by node and matches each child's local name to a field of the
 * target object. Some readers hand unmatched children to a shared reader built for a more general
 * element. Repeated children are gathered through subtree readers into arrays, and nested elements
 * are read by other readers from this set through CreateAndRead.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
    /// <summary>
    /// Fills an AddressEntry from a meeting-style element. Attendees, location, subject, meeting
    /// string and start and end times are read here, and every other child goes to the shared
    /// EmailPositionReader.
    /// </summary>
    internal class MeetingReader : ElementReader<AddressEntry>
    {
        /// <summary>
        /// Shared reader for children this class does not name. It is obtained once, in the
        /// constructor, with a null element name.
        /// </summary>
        private EmailPositionReader emailPositionReader;
        /// <summary>
        /// Reassigned each time an EmailUser child is met, so it holds the reader from the latest
        /// lookup rather than one fixed at construction.
        /// </summary>
        private EmailUserReader emailUserReader;
        /// <summary>
        /// Only the fallback reader is fetched here. The attendee reader is fetched later, inside
        /// ReadContent, when an EmailUser child actually appears.
        /// </summary>
        public MeetingReader(string elementName) : base(elementName)
        {
            this.emailPositionReader = EmailPositionReader.GetInstance(null);
        }
        /// <summary>
        /// Returns the registered reader for this element name, or creates one and registers it. A
        /// second call with the same name gets the same instance, so any instance fields are shared
        /// by every caller that uses that name.
        /// </summary>
        public static MeetingReader GetOrCreate(string elementName)
        {
            MeetingReader instance = ElementObjectRegistry.FindElement<MeetingReader>(elementName);
            if (instance == null)
            {
                instance = new MeetingReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        /// Reads from the current position until CanReadElement reports false, writing matched
        /// values into entry. The same skeleton is used by every ReadContent in this file: an
        /// optional first advance, a per-node match, then an advance guarded by HasElementName.
        /// </summary>
        public override void ReadContent(XmlReader reader, AddressEntry entry)
        {
            // Only when ReadUntilElement returns true is the reader moved on once before the loop
            // starts. Otherwise the loop begins at the current node.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Attribute nodes are matched like elements, so a value carried as an attribute
                // with one of these names is handled by the same switch case as a child element.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    XmlReader xmlReader = null;
                    List<KeyValueEntry> list = null;
                    string localName;
                    // The local name ignores any namespace prefix, so the cases match whichever
                    // prefix the document uses.
                    switch (localName = reader.LocalName)
                    {
                        case "Attendees":
                            {
                                // ReadSubtree gives a reader limited to the Attendees element and
                                // its descendants. The loop below steps through it with
                                // HasMoreContent and AdvanceReader.
                                xmlReader = reader.ReadSubtree();
                                list = new List<KeyValueEntry>();
                                while (this.HasMoreContent(xmlReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string localName2;
                                        // Only children named EmailUser are collected. Any other
                                        // child inside Attendees is passed over by the
                                        // AdvanceReader call at the end of the pass, and nothing
                                        // is added for it.
                                        if ((localName2 = xmlReader.LocalName) != null && localName2 == "EmailUser")
                                        {
                                            this.emailUserReader = EmailUserReader.GetInstance("EmailUser");
                                            // Each attendee is read from its own nested subtree,
                                            // so the EmailUser reader cannot run past that child's
                                            // end element. The result is appended to the list in
                                            // document order.
                                            list.Add(this.emailUserReader.CreateAndRead(xmlReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "EmailUser");
                                        }
                                    }
                                    // Runs on every pass, matched or not, so the subtree reader
                                    // keeps moving and the while loop can end.
                                    this.AdvanceReader(xmlReader);
                                }
                                // An Attendees element with, for example, three EmailUser children
                                // and one other child yields an array of three. One with no
                                // EmailUser children yields an empty array, not null.
                                entry.Entries = list.ToArray();
                                break;
                            }
                        case "Location":
                            // For a self-closing element such as an empty Location, nothing is
                            // read and the target field keeps its previous value.
                            if (!reader.IsEmptyElement)
                            {
                                // Read moves from the start tag to its first child node, and Value
                                // is that node's text. For simple text content such as Room 5,
                                // Street becomes Room 5.
                                reader.Read();
                                string value = reader.Value;
                                entry.Street = value;
                            }
                            break;
                        // The Subject text is stored in entry.City, and the Location and
                        // MeetingString cases likewise store into Street and PostalCode.
                        case "Subject":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                entry.City = value;
                            }
                            break;
                        case "MeetingString":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                entry.PostalCode = value;
                            }
                            break;
                        case "StartTime":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // Convert.ToDateTime parses with the current culture and throws
                                // FormatException on text it cannot parse. In that case the next
                                // line never runs and IsStartSet stays false.
                                entry.StartTime = Convert.ToDateTime(value);
                                // The flag records that a start time was present, since a DateTime
                                // field cannot be left null to show absence. EndTime below follows
                                // the same rule with IsEndSet.
                                entry.IsStartSet = true;
                            }
                            break;
                        case "EndTime":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                entry.EndTime = Convert.ToDateTime(value);
                                entry.IsEndSet = true;
                            }
                            break;
                        default:
                            // Any child with another name goes to the shared reader, which fills
                            // the fields of entry that belong to the more general element type.
                            this.emailPositionReader.ReadContent(reader, entry);
                            break;
                    }
                }
                // The outer reader is advanced after each node only when HasElementName is true.
                // Whether the loop then continues is decided by CanReadElement.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills a WebSiteEntry: the Url child is read here, and all other children go to the shared
    /// EmailPositionReader.
    /// </summary>
    internal class UrlReader : ElementReader<WebSiteEntry>
    {
        private EmailPositionReader emailPositionReader;
        public UrlReader(string elementName) : base(elementName)
        {
            this.emailPositionReader = EmailPositionReader.GetInstance(null);
        }
        public static UrlReader GetOrCreate(string elementName)
        {
            UrlReader instance = ElementObjectRegistry.FindElement<UrlReader>(elementName);
            if (instance == null)
            {
                instance = new UrlReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, WebSiteEntry entry)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    // A single name test replaces a switch because Url is the only name this
                    // reader handles itself.
                    if ((localName = reader.LocalName) != null && localName == "Url")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            string value = reader.Value;
                            entry.Url = value;
                        }
                    }
                    else
                    {
                        // Unmatched children fill the fields of entry that belong to the more
                        // general element type.
                        this.emailPositionReader.ReadContent(reader, entry);
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills an ImEntry. Its EmailAddress child becomes Handle, and other children go to the shared
    /// EmailPositionReader.
    /// </summary>
    internal class EmailAddressReader2 : ElementReader<ImEntry>
    {
        private EmailPositionReader emailPositionReader;
        public EmailAddressReader2(string elementName) : base(elementName)
        {
            this.emailPositionReader = EmailPositionReader.GetInstance(null);
        }
        public static EmailAddressReader2 GetOrCreate(string elementName)
        {
            EmailAddressReader2 instance = ElementObjectRegistry.FindElement<EmailAddressReader2>(elementName);
            if (instance == null)
            {
                instance = new EmailAddressReader2(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ImEntry entry)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    if ((localName = reader.LocalName) != null && localName == "EmailAddress")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            string value = reader.Value;
                            // The element text is stored as-is with no format check. For an empty
                            // EmailAddress element, Handle is left unchanged.
                            entry.Handle = value;
                        }
                    }
                    else
                    {
                        this.emailPositionReader.ReadContent(reader, entry);
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Reads a ChangeRecord made of an IsExplicit boolean plus the element's text value. No other
    /// names are matched and no fallback reader is used.
    /// </summary>
    internal class ExplicitValueReader : ElementReader<ChangeRecord>
    {
        public ExplicitValueReader(string elementName) : base(elementName)
        {
        }
        public static ExplicitValueReader GetOrCreate(string elementName)
        {
            ExplicitValueReader instance = ElementObjectRegistry.FindElement<ExplicitValueReader>(elementName);
            if (instance == null)
            {
                instance = new ExplicitValueReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        /// The loop handles two kinds of nodes. An IsExplicit element or attribute sets IsChanged,
        /// and any text node met in the walk sets Value.
        /// </summary>
        public override void ReadContent(XmlReader reader, ChangeRecord record)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    if ((localName = reader.LocalName) != null && localName == "IsExplicit")
                    {
                        // ReadContentAsBoolean uses XML Schema boolean rules, so true, false, 1
                        // and 0 are accepted. Other text throws, unlike the Convert.ToBoolean
                        // calls elsewhere in this file, which reject 1 and 0.
                        record.IsChanged = reader.ReadContentAsBoolean();
                    }
                }
                // This check is outside the element test, so a text node reached at any step of
                // the walk sets Value. If several text nodes are met, the last one wins.
                if (reader.NodeType == XmlNodeType.Text)
                {
                    record.Value = reader.Value;
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills RightsManagementData from a rights-management template element: a decryption status,
    /// template identity and text, a set of permission booleans, an owner and an expiry value.
    /// </summary>
    internal class RightsManagementTemplateReader : ElementReader<RightsManagementData>
    {
        public RightsManagementTemplateReader(string elementName) : base(elementName)
        {
        }
        public static RightsManagementTemplateReader GetOrCreate(string elementName)
        {
            RightsManagementTemplateReader instance = ElementObjectRegistry.FindElement<RightsManagementTemplateReader>(elementName);
            if (instance == null)
            {
                instance = new RightsManagementTemplateReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        /// Every case here reads simple text content. Each boolean or integer field is paired with
        /// an Is...Set flag, so false or zero from the document can be told apart from a missing
        /// element.
        /// </summary>
        public override void ReadContent(XmlReader reader, RightsManagementData data)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    // There is no default case, so children with other names are skipped without
                    // error and without any fallback reader.
                    switch (localName = reader.LocalName)
                    {
                        case "RightsManagedMessageDecryptionStatus":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // Convert.ToInt32 turns text such as 2 into 2. It throws
                                // FormatException on non-numeric text and OverflowException
                                // outside the Int32 range, and in either case
                                // IsDecryptionStatusSet stays false.
                                data.DecryptionStatus = Convert.ToInt32(value);
                                data.IsDecryptionStatusSet = true;
                            }
                            break;
                        case "RmsTemplateId":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.TemplateId = value;
                            }
                            break;
                        case "TemplateName":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.TemplateName = value;
                            }
                            break;
                        case "TemplateDescription":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.TemplateDescription = value;
                            }
                            break;
                        case "EditAllowed":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // Convert.ToBoolean accepts True or False in any letter case, with
                                // surrounding whitespace. Text such as 1 throws FormatException
                                // before the Set flag below is written. The other permission cases
                                // follow the same pattern.
                                data.EditAllowed = Convert.ToBoolean(value);
                                data.IsEditAllowedSet = true;
                            }
                            break;
                        case "ReplyAllowed":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.ReplyAllowed = Convert.ToBoolean(value);
                                data.IsReplyAllowedSet = true;
                            }
                            break;
                        case "ReplyAllAllowed":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.ReplyAllAllowed = Convert.ToBoolean(value);
                                data.IsReplyAllAllowedSet = true;
                            }
                            break;
                        case "ForwardAllowed":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.ForwardAllowed = Convert.ToBoolean(value);
                                data.IsForwardAllowedSet = true;
                            }
                            break;
                        case "ModifyRecipientsAllowed":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.ModifyRecipientsAllowed = Convert.ToBoolean(value);
                                data.IsModifyRecipientsAllowedSet = true;
                            }
                            break;
                        case "ExtractAllowed":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.ExtractAllowed = Convert.ToBoolean(value);
                                data.IsExtractAllowedSet = true;
                            }
                            break;
                        case "PrintAllowed":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.PrintAllowed = Convert.ToBoolean(value);
                                data.IsPrintAllowedSet = true;
                            }
                            break;
                        case "ExportAllowed":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.ExportAllowed = Convert.ToBoolean(value);
                                data.IsExportAllowedSet = true;
                            }
                            break;
                        case "ProgrammaticAccessAllowed":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.ProgrammaticAccessAllowed = Convert.ToBoolean(value);
                                data.IsProgrammaticAccessAllowedSet = true;
                            }
                            break;
                        case "IsOwner":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                data.IsOwner = Convert.ToBoolean(value);
                                data.IsOwnerSet = true;
                            }
                            break;
                        case "ContentOwner":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // ContentOwner is stored as raw text with no flag. An absent or
                                // empty element leaves it null or unchanged.
                                data.ContentOwner = value;
                            }
                            break;
                        case "ContentExpiryDate":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // The expiry value is kept as a string and not parsed, so any text
                                // format passes through unchanged.
                                data.ContentExpiryDate = value;
                            }
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills a ContactRecord from a contact element: display name, file-as name, source and member
    /// list are read here, and all other children go to the shared ItemInfoDeserializer.
    /// </summary>
    internal class ContactReader3 : ElementReader<ContactRecord>
    {
        /// <summary>
        /// The fallback reader is created in the constructor. The member reader below is fetched
        /// only when a Member child is met.
        /// </summary>
        private ItemInfoDeserializer itemInfoDeserializer;
        private ContactMemberReader contactMemberReader;
        public ContactReader3(string elementName) : base(elementName)
        {
            this.itemInfoDeserializer = ItemInfoDeserializer.GetInstance(null);
        }
        public static ContactReader3 GetOrCreate(string elementName)
        {
            ContactReader3 instance = ElementObjectRegistry.FindElement<ContactReader3>(elementName);
            if (instance == null)
            {
                instance = new ContactReader3(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ContactRecord contact)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    XmlReader xmlReader = null;
                    List<MemberEntry> list = null;
                    string localName;
                    switch (localName = reader.LocalName)
                    {
                        case "DisplayName":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                contact.DisplayName = value;
                            }
                            break;
                        case "FileAs":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                contact.FileAs = value;
                            }
                            break;
                        case "ContactSource":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // The text is turned into a source value by ContactSourceParser,
                                // and IsSourceSet is set only after that call returns.
                                contact.Source3 = ContactSourceParser.ParseContactSource(value);
                                contact.IsSourceSet = true;
                            }
                            break;
                        case "Members":
                            {
                                // Members are read from a subtree limited to this element, so the
                                // walk over Member children cannot move the outer reader past the
                                // Members end tag.
                                xmlReader = reader.ReadSubtree();
                                list = new List<MemberEntry>();
                                while (this.HasMoreContent(xmlReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string localName2;
                                        // Only Member children are collected, each through its own
                                        // nested subtree and the reader registered under the name
                                        // Member.
                                        if ((localName2 = xmlReader.LocalName) != null && localName2 == "Member")
                                        {
                                            this.contactMemberReader = ContactMemberReader.GetOrCreate("Member");
                                            list.Add(this.contactMemberReader.CreateAndRead(xmlReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "Member");
                                        }
                                    }
                                    this.AdvanceReader(xmlReader);
                                }
                                // An empty Members element gives an empty array. Each new Members
                                // element replaces the array already in contact.Members rather
                                // than adding to it.
                                contact.Members = list.ToArray();
                                break;
                            }
                        default:
                            // Every other name is passed to ItemInfoDeserializer along with
                            // contact, so that reader fills the item-level fields the contact
                            // shares.
                            this.itemInfoDeserializer.ReadContent(reader, contact);
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills a MemberEntry from a group-member element: a nested mailbox, a status and a role
    /// string.
    /// </summary>
    internal class ContactMemberReader : ElementReader<MemberEntry>
    {
        /// <summary>
        /// Not set by the constructor. It is assigned on each Mailbox child, so it is null until
        /// the first one is read.
        /// </summary>
        private EmailAddressParser emailAddressParser;
        public ContactMemberReader(string elementName) : base(elementName)
        {
        }
        public static ContactMemberReader GetOrCreate(string elementName)
        {
            ContactMemberReader instance = ElementObjectRegistry.FindElement<ContactMemberReader>(elementName);
            if (instance == null)
            {
                instance = new ContactMemberReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, MemberEntry member)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    switch (localName = reader.LocalName)
                    {
                        case "Mailbox":
                            // The mailbox is read from a nested subtree by the reader registered
                            // under Mailbox, and the object it returns replaces member.Mailbox.
                            this.emailAddressParser = EmailAddressParser.GetOrCreate("Mailbox");
                            member.Mailbox = this.emailAddressParser.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "Mailbox");
                            break;
                        case "Status":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // MemberStatusTypeParser turns the text into a status value, and
                                // IsStatusSet marks that a status was present.
                                member.Status = MemberStatusTypeParser.ParseMemberStatusType(value);
                                member.IsStatusSet = true;
                            }
                            break;
                        case "Key":
                            // The Key content goes straight into Role through ReadContentAsString,
                            // without the empty-element check used by the other text cases.
                            member.Role = reader.ReadContentAsString();
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills an ItemIndexResponse. Its NonIndexableItemDetailsResult child is read as a nested
    /// result, and every other child goes to the shared ResponseMessageReader2 for the general
    /// response fields.
    /// </summary>
    internal class SearchResultReader : ElementReader<ItemIndexResponse>
    {
        private ResponseMessageReader2 responseMessageReader;
        private NonIndexableItemDetailsReader detailsReader;
        public SearchResultReader(string elementName) : base(elementName)
        {
            this.responseMessageReader = ResponseMessageReader2.GetInstance(null);
        }
        public static SearchResultReader GetOrCreate(string elementName)
        {
            SearchResultReader instance = ElementObjectRegistry.FindElement<SearchResultReader>(elementName);
            if (instance == null)
            {
                instance = new SearchResultReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ItemIndexResponse response)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    // This is the only name handled here. Everything else is passed on in the else
                    // branch below.
                    if ((localName = reader.LocalName) != null && localName == "NonIndexableItemDetailsResult")
                    {
                        this.detailsReader = NonIndexableItemDetailsReader.GetOrCreate("NonIndexableItemDetailsResult");
                        // The nested result is read from its own subtree and assigned whole to
                        // response.IndexResult, replacing any earlier value.
                        response.IndexResult = this.detailsReader.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "NonIndexableItemDetailsResult");
                    }
                    else
                    {
                        this.responseMessageReader.ReadContent(reader, response);
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills an ItemIndexResult from two lists: the items in Items and the mailboxes in
    /// FailedMailboxes. Each child is read by its own registered reader.
    /// </summary>
    internal class NonIndexableItemDetailsReader : ElementReader<ItemIndexResult>
    {
        private NonIndexableItemDetailReader detailReader;
        private FailedMailboxReader failedMailboxReader;
        public NonIndexableItemDetailsReader(string elementName) : base(elementName)
        {
        }
        public static NonIndexableItemDetailsReader GetOrCreate(string elementName)
        {
            NonIndexableItemDetailsReader instance = ElementObjectRegistry.FindElement<NonIndexableItemDetailsReader>(elementName);
            if (instance == null)
            {
                instance = new NonIndexableItemDetailsReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ItemIndexResult result)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    XmlReader xmlReader = null;
                    List<IndexedItem> list = null;
                    XmlReader xmlReader2 = null;
                    List<IndexError> list2 = null;
                    string localName;
                    // There is no default case, so children other than Items and FailedMailboxes
                    // are skipped.
                    switch (localName = reader.LocalName)
                    {
                        case "Items":
                            {
                                // Items is walked through its own subtree, and only
                                // NonIndexableItemDetail children are turned into IndexedItem
                                // entries, kept in document order.
                                xmlReader = reader.ReadSubtree();
                                list = new List<IndexedItem>();
                                while (this.HasMoreContent(xmlReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string localName2;
                                        if ((localName2 = xmlReader.LocalName) != null && localName2 == "NonIndexableItemDetail")
                                        {
                                            this.detailReader = NonIndexableItemDetailReader.GetOrCreate("NonIndexableItemDetail");
                                            list.Add(this.detailReader.CreateAndRead(xmlReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "NonIndexableItemDetail");
                                        }
                                    }
                                    this.AdvanceReader(xmlReader);
                                }
                                result.Items = list.ToArray();
                                break;
                            }
                        case "FailedMailboxes":
                            {
                                // FailedMailboxes uses a separate subtree reader and list, so the
                                // two collections never mix. Only FailedMailbox children are
                                // collected.
                                xmlReader2 = reader.ReadSubtree();
                                list2 = new List<IndexError>();
                                while (this.HasMoreContent(xmlReader2))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string localName3;
                                        if ((localName3 = xmlReader2.LocalName) != null && localName3 == "FailedMailbox")
                                        {
                                            this.failedMailboxReader = FailedMailboxReader.GetOrCreate("FailedMailbox");
                                            list2.Add(this.failedMailboxReader.CreateAndRead(xmlReader2.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "FailedMailbox");
                                        }
                                    }
                                    this.AdvanceReader(xmlReader2);
                                }
                                // For example, two FailedMailbox children give Errors a length of
                                // two. Without the FailedMailboxes element, Errors keeps whatever
                                // value it had before.
                                result.Errors = list2.ToArray();
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills an IndexedItem from one non-indexable item detail. It covers an item id, an error code
    /// and text, two booleans, a sort value, an attempt count, the last attempt time and extra
    /// information.
    /// </summary>
    internal class NonIndexableItemDetailReader : ElementReader<IndexedItem>
    {
        private ItemIdReader itemIdReader;
        public NonIndexableItemDetailReader(string elementName) : base(elementName)
        {
        }
        public static NonIndexableItemDetailReader GetOrCreate(string elementName)
        {
            NonIndexableItemDetailReader instance = ElementObjectRegistry.FindElement<NonIndexableItemDetailReader>(elementName);
            if (instance == null)
            {
                instance = new NonIndexableItemDetailReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, IndexedItem item)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    switch (localName = reader.LocalName)
                    {
                        case "ItemId":
                            // The item id reader comes from ItemIdReader.GetInstance instead of a
                            // GetOrCreate method, and reads a nested subtree into item.ItemId.
                            this.itemIdReader = ItemIdReader.GetInstance("ItemId");
                            item.ItemId = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "ItemId");
                            break;
                        case "ErrorCode":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // The error code text is converted by ItemIndexErrorTypeParser. No
                                // flag is set here, so a missing ErrorCode leaves ErrorType at its
                                // default.
                                item.ErrorType = ItemIndexErrorTypeParser.ParseItemIndexErrorType(value);
                            }
                            break;
                        case "ErrorDescription":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                item.Name = value;
                            }
                            break;
                        case "IsPartiallyIndexed":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // IsPartiallyIndexed is stored in IsIndexed, and
                                // IsPermanentFailure below is stored in IsSearchable. Neither has
                                // a Set flag, so a missing element and an explicit false look the
                                // same.
                                item.IsIndexed = Convert.ToBoolean(value);
                            }
                            break;
                        case "IsPermanentFailure":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                item.IsSearchable = Convert.ToBoolean(value);
                            }
                            break;
                        case "SortValue":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                item.Path = value;
                            }
                            break;
                        case "AttemptCount":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // AttemptCount text such as 3 becomes 3 in Size. Non-numeric text
                                // throws FormatException.
                                item.Size = Convert.ToInt32(value);
                            }
                            break;
                        case "LastAttemptTime":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // Of all the fields in this reader, only LastAttemptTime has a Set
                                // flag, written after a successful culture-sensitive parse.
                                item.IndexedTime = Convert.ToDateTime(value);
                                item.IsIndexedTimeSet = true;
                            }
                            break;
                        case "AdditionalInfo":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                item.Message = value;
                            }
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills an IndexError from one failed-mailbox element: a mailbox, an error code, a message and
    /// an archive flag.
    /// </summary>
    internal class FailedMailboxReader : ElementReader<IndexError>
    {
        public FailedMailboxReader(string elementName) : base(elementName)
        {
        }
        public static FailedMailboxReader GetOrCreate(string elementName)
        {
            FailedMailboxReader instance = ElementObjectRegistry.FindElement<FailedMailboxReader>(elementName);
            if (instance == null)
            {
                instance = new FailedMailboxReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, IndexError error)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    switch (localName = reader.LocalName)
                    {
                        case "Mailbox":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // The Mailbox text is stored in Code.
                                error.Code = value;
                            }
                            break;
                        case "ErrorCode":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // The ErrorCode text is parsed as an Int32 into Count. For
                                // example, 5 becomes 5, and non-numeric text throws
                                // FormatException.
                                error.Count = Convert.ToInt32(value);
                            }
                            break;
                        case "ErrorMessage":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                error.Description = value;
                            }
                            break;
                        case "IsArchive":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // IsArchive is stored in IsFatal through Convert.ToBoolean, so
                                // only True or False text in any case is accepted.
                                error.IsFatal = Convert.ToBoolean(value);
                            }
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills an ExpandResponse. NonIndexableItemStatistics is read into an array of per-mailbox
    /// entries, and every other child goes to the shared ResponseMessageReader2.
    /// </summary>
    internal class ItemStatisticsResultReader : ElementReader<ExpandResponse>
    {
        private ResponseMessageReader2 responseMessageReader;
        private NonIndexableItemStatisticReader statisticReader;
        public ItemStatisticsResultReader(string elementName) : base(elementName)
        {
            this.responseMessageReader = ResponseMessageReader2.GetInstance(null);
        }
        public static ItemStatisticsResultReader GetOrCreate(string elementName)
        {
            ItemStatisticsResultReader instance = ElementObjectRegistry.FindElement<ItemStatisticsResultReader>(elementName);
            if (instance == null)
            {
                instance = new ItemStatisticsResultReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ExpandResponse response)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    XmlReader xmlReader = null;
                    List<ExpandEntry> list = null;
                    string localName;
                    // Only this name is handled by the reader itself. The else branch passes
                    // everything else on for the general response fields.
                    if ((localName = reader.LocalName) != null && localName == "NonIndexableItemStatistics")
                    {
                        xmlReader = reader.ReadSubtree();
                        list = new List<ExpandEntry>();
                        while (this.HasMoreContent(xmlReader))
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string localName2;
                                // Only NonIndexableItemStatistic children become entries. Each is
                                // read from its own nested subtree by the reader registered under
                                // that name.
                                if ((localName2 = xmlReader.LocalName) != null && localName2 == "NonIndexableItemStatistic")
                                {
                                    this.statisticReader = NonIndexableItemStatisticReader.GetOrCreate("NonIndexableItemStatistic");
                                    list.Add(this.statisticReader.CreateAndRead(xmlReader.ReadSubtree()));
                                    this.SkipAttributesOfElement(reader, "NonIndexableItemStatistic");
                                }
                            }
                            this.AdvanceReader(xmlReader);
                        }
                        // A statistics element with no matching children gives an empty array, not
                        // null.
                        response.Entries = list.ToArray();
                    }
                    else
                    {
                        this.responseMessageReader.ReadContent(reader, response);
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
    /// <summary>
    /// Fills an ExpandEntry from one per-mailbox statistic: a mailbox name, an item count and an
    /// error message.
    /// </summary>
    internal class NonIndexableItemStatisticReader : ElementReader<ExpandEntry>
    {
        public NonIndexableItemStatisticReader(string elementName) : base(elementName)
        {
        }
        public static NonIndexableItemStatisticReader GetOrCreate(string elementName)
        {
            NonIndexableItemStatisticReader instance = ElementObjectRegistry.FindElement<NonIndexableItemStatisticReader>(elementName);
            if (instance == null)
            {
                instance = new NonIndexableItemStatisticReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ExpandEntry entry)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    switch (localName = reader.LocalName)
                    {
                        case "Mailbox":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                entry.Name = value;
                            }
                            break;
                        case "ItemCount":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // ItemCount is parsed as Int64, so counts above Int32.MaxValue,
                                // such as 3000000000, still fit. Non-numeric text throws
                                // FormatException.
                                entry.Size = Convert.ToInt64(value);
                            }
                            break;
                        case "ErrorMessage":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // The ErrorMessage text is stored in Path.
                                entry.Path = value;
                            }
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
