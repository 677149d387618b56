/*
 * Fills model objects in place from XML through XmlReader: identifiers, free/busy ranges, PIN
 * details and meeting inquiries. Each reader's ReadContent walks the nodes, matches element and
 * attribute nodes by local name, and writes the matching property on the object it was given. A
 * nested element is handed to another reader over a ReadSubtree reader, and that reader's result
 * is stored. Elements a reader does not match are passed to a reader fetched under null, which
 * works on the same node and the same object. Instances come from GetInstance, which asks
 * ElementObjectRegistry for the name first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Fills a MeetingInquiry from a ClientIntent element. Element names map to properties as they
    /// appear below, e.g. Intent to StartOffset and ItemVersion to EndOffset.
    /// </summary>
    internal class ClientIntentReader : ElementReader<MeetingInquiry>
    {
        /// <summary>
        /// Reassigned on every ItemId element and not read anywhere else, so it carries no state
        /// between elements.
        /// </summary>
        private ItemIdReader itemIdReader;

        public ClientIntentReader(String parserName) : base(parserName) { }

        /// <summary>
        /// Looks the name up in ElementObjectRegistry and builds and registers a new reader only on
        /// a miss, so that later lookups under this name can find the registered one. Every reader
        /// in this file obtains its instances through the same pattern.
        /// </summary>
        static public ClientIntentReader GetInstance(string parserName)
        {
            ClientIntentReader parser = ElementObjectRegistry.FindElement<ClientIntentReader>(parserName);
            // A null lookup result is the only case in which a new instance is built.
            if (parser == null)
            {
                parser = new ClientIntentReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Writes into the inquiry it is given and returns nothing. Properties whose elements are
        /// absent, or empty where there is an IsEmptyElement check, keep the values they had on
        /// entry.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, MeetingInquiry inquiry)
        {
            // The extra advance runs only when ReadUntilElement reports true. Otherwise the loop
            // starts on the node the reader already holds.
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            // Because this is a do-while, the node left by the step above is examined at least
            // once, even when CanReadElement would reject it.
            do
            {
                // LocalName ignores any namespace prefix, so elements are matched by their local
                // name alone.
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "ItemId":
                            // Looked up per element so that the instance registered under "ItemId"
                            // is used, not one shared under null.
                            this.itemIdReader = ItemIdReader.GetInstance("ItemId");
                            // The nested reader's result replaces Organizer, so a second ItemId
                            // element overwrites what the first one set.
                            inquiry.Organizer = this.itemIdReader.CreateAndRead(xmlReader.ReadSubtree());
                            this.SkipAttributesOfElement(xmlReader, "ItemId");
                            break;
                        case "Intent":
                            // For <Intent>15</Intent>, Read() moves onto the text node, Value is
                            // "15" and StartOffset becomes 15. If the first child is an element
                            // rather than text, Value is empty and Convert.ToInt32 throws
                            // FormatException.
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                // Throws FormatException or OverflowException if the text is not a
                                // 32-bit integer. The property is left unset for an empty element.
                                inquiry.StartOffset = Convert.ToInt32(s);
                            }
                            break;
                        // Parsed like Intent. Int32.Parse rules apply, so a leading sign and
                        // surrounding whitespace are accepted: " -3 " gives EndOffset -3.
                        case "ItemVersion":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                inquiry.EndOffset = Convert.ToInt32(s);
                            }
                            break;
                        // Convert.ToBoolean trims surrounding whitespace, so " true " sets
                        // IsAllDay to true.
                        case "WouldRepair":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                // Convert.ToBoolean accepts only "True"/"False" in any case.
                                // XML-style "1" or "0" throws FormatException.
                                inquiry.IsAllDay = Convert.ToBoolean(s);
                            }
                            break;
                        case "PredictedAction":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                // ActionType is assigned before IsCancelled, so if the parser
                                // throws, IsCancelled keeps its previous value.
                                inquiry.ActionType =
                                    MeetingInquiryActionParser.ParseActionType(s);
                                // IsCancelled is set to true whenever a non-empty PredictedAction
                                // is present, regardless of which action is parsed.
                                inquiry.IsCancelled = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
                // When HasElementName is false the node is left where it is, and the calling loop
                // moves on instead.
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Reads Id and ChangeKey into the Name and Address of an EmailAddress. Other elements go to
    /// the base identifier reader.
    /// </summary>
    internal class ItemIdReader : ElementReader<EmailAddress>
    {
        /// <summary>
        /// Resolved once in the constructor. It receives every child that is neither Id nor
        /// ChangeKey.
        /// </summary>
        private ItemIdentifierBaseReader baseReader;

        public ItemIdReader(string parserName) : base(parserName)
        {
            baseReader = ItemIdentifierBaseReader.GetInstance(null);
        }

        public static ItemIdReader GetInstance(string parserName)
        {
            ItemIdReader parser = ElementObjectRegistry.FindElement<ItemIdReader>(parserName);
            if (parser == null)
            {
                parser = new ItemIdReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Writes Id to Name and ChangeKey to Address on the object it is given. ItemRangesReader
        /// passes a ContactAddressBook here, so the same mapping applies to that type too.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, EmailAddress address)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "Id":
                            // ReadContentAsString moves the reader past this element's content, so
                            // the loop's advance step starts from the node after it.
                            address.Name = xmlReader.ReadContentAsString();
                            break;
                        // Unlike the Convert-based cases in ClientIntentReader, this case has no
                        // IsEmptyElement guard, so it runs for an empty element as well.
                        case "ChangeKey":
                            address.Address = xmlReader.ReadContentAsString();
                            break;
                        default:
                            // Unknown elements are passed to the base reader, which walks over
                            // them without storing anything.
                            baseReader.ReadBaseFields(xmlReader, address);
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Reads OccurrenceId and ChangeKey into an ItemReference.
    /// </summary>
    internal class OccurrenceItemIdReader : ElementReader<ItemReference>
    {
        private ItemIdentifierBaseReader baseReader;

        public OccurrenceItemIdReader(String parserName) : base(parserName)
        {
            baseReader = ItemIdentifierBaseReader.GetInstance(null);
        }

        static public OccurrenceItemIdReader GetInstance(String parserName)
        {
            OccurrenceItemIdReader parser = ElementObjectRegistry.FindElement<OccurrenceItemIdReader>(parserName);
            if (parser == null)
            {
                parser = new OccurrenceItemIdReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Matches OccurrenceId, not Id. A plain Id element therefore goes to the base reader along
        /// with every other unmatched child.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, ItemReference reference)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "OccurrenceId":
                            reference.Id = xmlReader.ReadContentAsString();
                            break;
                        case "ChangeKey":
                            reference.ChangeKey = xmlReader.ReadContentAsString();
                            break;
                        default:
                            baseReader.ReadBaseFields(xmlReader, reference);
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Maps ChangeKey to ContentType and InstanceIndex to Size on an AttachmentReference.
    /// </summary>
    internal class RecurringMasterItemIdReader : ElementReader<AttachmentReference>
    {
        private ItemIdentifierBaseReader baseReader;

        public RecurringMasterItemIdReader(String parserName) : base(parserName)
        {
            baseReader = ItemIdentifierBaseReader.GetInstance(null);
        }

        static public RecurringMasterItemIdReader GetInstance(String parserName)
        {
            RecurringMasterItemIdReader parser = ElementObjectRegistry.FindElement<RecurringMasterItemIdReader>(parserName);
            if (parser == null)
            {
                parser = new RecurringMasterItemIdReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Touches only Id, ContentType and Size. Id comes from RecurringMasterId, and Size is the
        /// only numeric field.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, AttachmentReference reference)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "RecurringMasterId":
                            reference.Id = xmlReader.ReadContentAsString();
                            break;
                        case "ChangeKey":
                            reference.ContentType = xmlReader.ReadContentAsString();
                            break;
                        // For <InstanceIndex>3</InstanceIndex>, Size becomes 3. The value is read
                        // as typed content, not through Convert.ToInt32 as in ClientIntentReader.
                        case "InstanceIndex":
                            // ReadContentAsInt uses xs:int rules. Non-integer or out-of-range text
                            // throws XmlException or FormatException.
                            reference.Size = xmlReader.ReadContentAsInt();
                            break;
                        default:
                            baseReader.ReadBaseFields(xmlReader, reference);
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Reads RootItemId and RootItemChangeKey into a FolderReference.
    /// </summary>
    internal class RootItemIdReader : ElementReader<FolderReference>
    {
        private ItemIdentifierBaseReader baseReader;

        public RootItemIdReader(string parserName) : base(parserName)
        {
            baseReader = ItemIdentifierBaseReader.GetInstance(null);
        }

        public static RootItemIdReader GetInstance(string parserName)
        {
            RootItemIdReader parser = ElementObjectRegistry.FindElement<RootItemIdReader>(parserName);
            if (parser == null)
            {
                parser = new RootItemIdReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Follows the same layout as OccurrenceItemIdReader, with RootItemId and RootItemChangeKey
        /// as the matched names.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, FolderReference reference)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "RootItemId":
                            reference.Id = xmlReader.ReadContentAsString();
                            break;
                        case "RootItemChangeKey":
                            reference.ChangeKey = xmlReader.ReadContentAsString();
                            break;
                        default:
                            baseReader.ReadBaseFields(xmlReader, reference);
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Reads only Id. Every other element is passed to the base identifier reader.
    /// </summary>
    internal class IdOnlyItemReader : ElementReader<OccurrenceReference>
    {
        private ItemIdentifierBaseReader baseReader;

        public IdOnlyItemReader(string parserName) : base(parserName)
        {
            baseReader = ItemIdentifierBaseReader.GetInstance(null);
        }

        public static IdOnlyItemReader GetInstance(string parserName)
        {
            IdOnlyItemReader parser = ElementObjectRegistry.FindElement<IdOnlyItemReader>(parserName);
            if (parser == null)
            {
                parser = new IdOnlyItemReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// ChangeKey is not matched here and goes to the base reader, so this reader sets only Id
        /// on the reference.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, OccurrenceReference reference)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    if (xmlReader.LocalName == "Id")
                    {
                        reference.Id = xmlReader.ReadContentAsString();
                    }
                    else
                    {
                        baseReader.ReadBaseFields(xmlReader, reference);
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Maps RootItemId to Title and RootItemChangeKey to Location. Anything else goes to
    /// IdOnlyItemReader, so an Id element fills the Id field of the same object.
    /// </summary>
    internal class ParentRootItemReader : ElementReader<RecurringOccurrenceReference>
    {
        private IdOnlyItemReader idOnlyReader;

        public ParentRootItemReader(string parserName) : base(parserName)
        {
            // Fetched under a null name, the same shared instance other readers use.
            idOnlyReader = IdOnlyItemReader.GetInstance(null);
        }

        public static ParentRootItemReader GetInstance(string parserName)
        {
            ParentRootItemReader parser = ElementObjectRegistry.FindElement<ParentRootItemReader>(parserName);
            if (parser == null)
            {
                parser = new ParentRootItemReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// The default case passes this RecurringOccurrenceReference to IdOnlyItemReader, so the
        /// type must be usable as an OccurrenceReference.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, RecurringOccurrenceReference reference)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "RootItemId":
                            reference.Title = xmlReader.ReadContentAsString();
                            break;
                        case "RootItemChangeKey":
                            reference.Location = xmlReader.ReadContentAsString();
                            break;
                        default:
                            // Control returns here after the delegate's own loop ends, and this
                            // loop then applies its own advance step.
                            idOnlyReader.ReadContent(xmlReader, reference);
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Reads a Ranges list into ContactAddressBook.Entries. Other elements go to ItemIdReader and
    /// fill the same object.
    /// </summary>
    internal class ItemRangesReader : ElementReader<ContactAddressBook>
    {
        private ItemIdReader itemIdReader;

        private DateRangeReader dateRangeReader;

        /// <summary>
        /// The ItemIdReader is resolved once here. dateRangeReader, by contrast, is looked up under
        /// "Range" for each Range element.
        /// </summary>
        public ItemRangesReader(string parserName) : base(parserName)
        {
            itemIdReader = ItemIdReader.GetInstance(null);
        }

        public static ItemRangesReader GetInstance(string parserName)
        {
            ItemRangesReader parser = ElementObjectRegistry.FindElement<ItemRangesReader>(parserName);
            if (parser == null)
            {
                parser = new ItemRangesReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Writes Entries from a Ranges child and Name and Address from the other children, all on
        /// the same object.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, ContactAddressBook addressBook)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    if (xmlReader.LocalName == "Ranges")
                    {
                        // A separate subtree reader keeps the Range loop from running past the
                        // closing Ranges tag.
                        XmlReader rangesReader = xmlReader.ReadSubtree();
                        // A fresh list per Ranges element, so a second Ranges element replaces the
                        // earlier entries rather than appending to them.
                        List<FreeBusyEntry> entries = new List<FreeBusyEntry>();
                        // HasMoreContent is tested before every step. AdvanceReader at the bottom
                        // moves rangesReader on each pass, whether or not a Range was read.
                        while (this.HasMoreContent(rangesReader))
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                if (rangesReader.LocalName == "Range")
                                {
                                    // Fetched under the name "Range" rather than null, so it is a
                                    // separate registration from any null-named DateRangeReader.
                                    this.dateRangeReader = DateRangeReader.GetInstance("Range");
                                    // Each Range becomes one FreeBusyEntry in document order. An
                                    // empty Ranges element yields an empty array, not null.
                                    entries.Add(this.dateRangeReader.CreateAndRead(rangesReader.ReadSubtree()));
                                    this.SkipAttributesOfElement(xmlReader, "Range");
                                }
                            }
                            this.AdvanceReader(rangesReader);
                        }
                        // Entries is assigned only after the loop finishes, so if a Range throws
                        // partway through, Entries keeps its earlier value.
                        addressBook.Entries = entries.ToArray();
                    }
                    else
                    {
                        // ItemIdReader fills Name and Address here, so ContactAddressBook must be
                        // usable as an EmailAddress.
                        itemIdReader.ReadContent(xmlReader, addressBook);
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Reads one Range into a FreeBusyEntry. Each value is paired with a flag recording that the
    /// element was present.
    /// </summary>
    internal class DateRangeReader : ElementReader<FreeBusyEntry>
    {
        public DateRangeReader(String parserName) : base(parserName) { }

        static public DateRangeReader GetInstance(string parserName)
        {
            DateRangeReader parser = ElementObjectRegistry.FindElement<DateRangeReader>(parserName);
            if (parser == null)
            {
                parser = new DateRangeReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Each flag is set only after its value has been read without error. A failed parse
        /// therefore leaves both the value and its flag unchanged.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, FreeBusyEntry entry)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "Start":
                            // ReadContentAsDateTime parses xs:dateTime text. Text it cannot parse
                            // throws instead of leaving Start unset.
                            entry.Start = xmlReader.ReadContentAsDateTime();
                            entry.IsStartSet = true;
                            break;
                        case "End":
                            entry.End = xmlReader.ReadContentAsDateTime();
                            entry.IsEndSet = true;
                            break;
                        // For <Count>2</Count>, Status becomes 2 and IsTentative becomes true.
                        case "Count":
                            // Count goes to Status, and IsTentative is set to true whenever Count
                            // appears.
                            entry.Status = xmlReader.ReadContentAsInt();
                            entry.IsTentative = true;
                            break;
                        case "CompareOriginalStartTime":
                            // ReadContentAsBoolean follows xs:boolean and accepts true, false, 1
                            // and 0. IsOutOfOffice records only that the element was present.
                            entry.IsBusy = xmlReader.ReadContentAsBoolean();
                            entry.IsOutOfOffice = true;
                            break;
                        default:
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Maps PinInfo elements onto a FolderInfo: PIN to DisplayName and the four boolean flags to
    /// CanCreate, CanDelete, CanRead and CanWrite.
    /// </summary>
    internal class PinInfoReader : ElementReader<FolderInfo>
    {
        public PinInfoReader(String parserName) : base(parserName) { }

        static public PinInfoReader GetInstance(string parserName)
        {
            PinInfoReader parser = ElementObjectRegistry.FindElement<PinInfoReader>(parserName);
            if (parser == null)
            {
                parser = new PinInfoReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Each boolean goes through Convert.ToBoolean, and a field keeps its value when its
        /// element is empty or absent.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, FolderInfo folder)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "PIN":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                // Stored as raw text with no parsing. An empty PIN element leaves
                                // DisplayName unchanged.
                                folder.DisplayName = xmlReader.Value;
                            }
                            break;
                        // "true" or "TRUE" sets CanCreate to true. "1" throws FormatException
                        // before CanCreate is assigned.
                        case "IsValid":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                folder.CanCreate = Convert.ToBoolean(s);
                            }
                            break;
                        case "PinExpired":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                folder.CanDelete = Convert.ToBoolean(s);
                            }
                            break;
                        case "LockedOut":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                folder.CanRead = Convert.ToBoolean(s);
                            }
                            break;
                        case "FirstTimeUser":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                folder.CanWrite = Convert.ToBoolean(s);
                            }
                            break;
                        default:
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }
}
