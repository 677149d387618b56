/*
 * Turns parts of XML responses into model objects through a family of element readers, each built
 * for one element name. Every reader is obtained through a static Create (or a similar factory)
 * that asks ElementObjectRegistry for an instance under that name and builds and registers a new
 * one only when the lookup returns null. Each ReadContent walks the nodes of its element in a
 * do/while loop and matches local names to fill properties of the target it is given. Nested
 * elements go to child readers through CreateAndRead on a ReadSubtree reader. In the response
 * readers, any element not matched is passed to a ResponseMessageReader2 with the same target
 * object, and repeated children are gathered into a List that is stored as an array once the inner
 * loop ends.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    #pragma warning disable 1591
    /// <summary>
    /// Fills a RuleAction. Each Argument child becomes a RuleTarget appended to Targets, and a Name
    /// child sets Kind through ProtectionRuleActionKindTypeParser.
    /// </summary>
    internal class ProtectionRuleReader : ElementReader<RuleAction> {
        /// <summary>
        /// Reassigned from ArgumentReader.Create on every Argument element and read only right
        /// after that assignment, so its value between calls carries no meaning.
        /// </summary>
        private ArgumentReader argumentReader;
        public ProtectionRuleReader(string elementName) : base(elementName) {}
        public static ProtectionRuleReader Create(string elementName) {
            ProtectionRuleReader instance = ElementObjectRegistry.FindElement<ProtectionRuleReader>(elementName);
            // A null lookup means nothing is registered under elementName yet, so a new instance
            // is built and registered. Whether later calls with the same name receive that same
            // instance, with its fields, is decided by the registry lookup. All the Create methods
            // below follow this pattern.
            if (instance == null) {
                instance = new ProtectionRuleReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, RuleAction action) {
            // When ReadUntilElement reports true, the reader is advanced once more before the
            // loop. The first pass of the do/while therefore starts one node past where
            // ReadUntilElement left it.
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            // Starts from a copy of the existing Targets, so a read appends rather than replaces.
            // With 2 targets already set and 3 Argument children, Targets ends with 5 entries, the
            // old 2 first. A null Targets starts an empty list.
            List<RuleTarget> list;
            if (action.Targets == null) {
                list = new List<RuleTarget>();
            }
            else {
                list = new List<RuleTarget>(action.Targets);
            }
            // The body runs at least once, even if CanReadElement would already be false. Only
            // element or attribute nodes are inspected; text, whitespace and end tags fall
            // straight through to the advance step.
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string text = name;
                    string kindName;
                    if (name != null) {
                        if (text == "Argument") {
                            argumentReader = ArgumentReader.Create("Argument");
                            // The ArgumentReader sees only this Argument element and its
                            // descendants through the subtree reader. Its result is appended in
                            // document order.
                            list.Add(argumentReader.CreateAndRead(reader.ReadSubtree()));
                            SkipAttributesOfElement(reader, "Argument");
                        }
                        else if (text == "Name") {
                            // Kind is overwritten by each Name node met, so with several Name
                            // children the last one wins.
                            kindName = reader.ReadContentAsString();
                            action.Kind = ProtectionRuleActionKindTypeParser.ParseProtectionRuleActionKindType(kindName);
                        }
                    }
                }
                // This pass calls AdvanceReader only when HasElementName holds. Otherwise any
                // movement of the reader comes from the calls above and from CanReadElement.
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
            // Targets is assigned even when no Argument was found, so a null Targets becomes an
            // empty array after a completed read.
            action.Targets = list.ToArray();
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills a RuleTarget, taking its Address from a Value child. Other children are passed over.
    /// </summary>
    internal class ArgumentReader : ElementReader<RuleTarget> {
        public ArgumentReader(string elementName) : base(elementName) {}
        public static ArgumentReader Create(string elementName) {
            ArgumentReader instance = ElementObjectRegistry.FindElement<ArgumentReader>(elementName);
            if (instance == null) {
                instance = new ArgumentReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, RuleTarget target) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string text = name;
                    if (name != null) {
                        if (text == "Value") {
                            // Each Value overwrites Address, so only the last Value in the element
                            // is kept.
                            target.Address = reader.ReadContentAsString();
                        }
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills a ProtectionStatus from the UmEnabled, PlayOnPhoneDialString and PlayOnPhoneEnabled
    /// children. Every other element or attribute is handed to a ConfigurationBaseReader, which
    /// receives the same status object.
    /// </summary>
    internal class UnifiedMessagingSettingsReader : ElementReader<ProtectionStatus> {
        private ConfigurationBaseReader baseReader;
        public UnifiedMessagingSettingsReader(string elementName) : base(elementName) {
            // The base reader is fetched once per instance, with a null name. It is later called
            // through ReadContent on the current node, not through CreateAndRead on a subtree.
            baseReader = ConfigurationBaseReader.GetReader(null);
        }
        public static UnifiedMessagingSettingsReader Create(string elementName) {
            UnifiedMessagingSettingsReader instance = ElementObjectRegistry.FindElement<UnifiedMessagingSettingsReader>(elementName);
            if (instance == null) {
                instance = new UnifiedMessagingSettingsReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ProtectionStatus status) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string text = name;
                    string enabledText;
                    string value;
                    if (text == "UmEnabled") {
                        // An empty element such as <UmEnabled/> is skipped and leaves IsEnabled
                        // unchanged. Otherwise Read steps onto the child node and its Value is
                        // parsed.
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            enabledText = reader.Value;
                            // Convert.ToBoolean accepts only "True" or "False", in any case and
                            // with surrounding whitespace, and throws FormatException otherwise.
                            // <UmEnabled></UmEnabled> leaves the reader on the end tag, whose
                            // Value is empty, so that input throws as well.
                            status.IsEnabled = Convert.ToBoolean(enabledText);
                        }
                    }
                    else if (text == "PlayOnPhoneDialString") {
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            value = reader.Value;
                            status.State = value;
                        }
                    }
                    else if (text == "PlayOnPhoneEnabled") {
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            value = reader.Value;
                            // The same parsing rules as for UmEnabled apply here: a value such as
                            // "1" or "yes" throws FormatException.
                            status.IsStateSet = Convert.ToBoolean(value);
                        }
                    }
                    else {
                        // The fallback also receives attribute nodes, because the outer check
                        // admits them. The base reader writes into the same status object, so its
                        // fields and the three above end up side by side.
                        baseReader.ReadContent(reader, status);
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Moves the reader through its element without reading any value, so the ProtectionPayload
    /// passed in is never changed by this class.
    /// </summary>
    internal class EmptyPayloadReader : ElementReader<ProtectionPayload> {
        public EmptyPayloadReader(string elementName) : base(elementName) {}
        public static EmptyPayloadReader Create(string elementName) {
            EmptyPayloadReader instance = ElementObjectRegistry.FindElement<EmptyPayloadReader>(elementName);
            if (instance == null) {
                instance = new EmptyPayloadReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ProtectionPayload payload) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills a ProtectionStatusList. A ResponseMessages element yields the Responses array, and
    /// every other element goes to the shared ResponseMessageReader2.
    /// </summary>
    internal class ServiceConfigurationResponsesReader : ElementReader<ProtectionStatusList> {
        private ResponseMessageReader2 responseReader;
        /// <summary>
        /// Refetched through ConfigurationResponseReader.GetReader for each matching child and used
        /// only right after being set.
        /// </summary>
        private ConfigurationResponseReader configurationResponseReader;
        public ServiceConfigurationResponsesReader(string elementName) : base(elementName) {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }
        public static ServiceConfigurationResponsesReader Create(string elementName) {
            ServiceConfigurationResponsesReader instance = ElementObjectRegistry.FindElement<ServiceConfigurationResponsesReader>(elementName);
            if (instance == null) {
                instance = new ServiceConfigurationResponsesReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ProtectionStatusList statusList) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string text = name;
                    if (name != null && text == "ResponseMessages") {
                        // The subtree reader is limited to ResponseMessages and its descendants.
                        // The inner loop runs while HasMoreContent reports nodes on it and
                        // collects one ProtectionResponse per
                        // ServiceConfigurationResponseMessageType child, in document order.
                        XmlReader subtree = reader.ReadSubtree();
                        List<ProtectionResponse> list = new List<ProtectionResponse>();
                        while (HasMoreContent(subtree)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                string childName = subtree.LocalName;
                                string text2 = childName;
                                if (childName != null) {
                                    if (text2 == "ServiceConfigurationResponseMessageType") {
                                        configurationResponseReader = ConfigurationResponseReader.GetReader("ServiceConfigurationResponseMessageType");
                                        list.Add(configurationResponseReader.CreateAndRead(subtree.ReadSubtree()));
                                        SkipAttributesOfElement(reader, "ServiceConfigurationResponseMessageType");
                                    }
                                }
                            }
                            // The subtree reader is advanced after every inner node, matched or
                            // not, so an unrecognised child does not stop the inner loop.
                            AdvanceReader(subtree);
                        }
                        // Responses is replaced, not merged. A second ResponseMessages element
                        // would overwrite the first, and one with no matching children gives an
                        // empty array rather than null.
                        statusList.Responses = list.ToArray();
                    }
                    else {
                        // Everything other than ResponseMessages is handed to the response reader
                        // together with the same statusList.
                        responseReader.ReadContent(reader, statusList);
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills an ItemIdResponse. Each ItemId under UpdatedItemIds is read by ItemIdReader into an
    /// EmailAddress, and the collected array replaces ItemIds.
    /// </summary>
    internal class UpdatedItemIdsReader : ElementReader<ItemIdResponse> {
        private ResponseMessageReader2 responseReader;
        private ItemIdReader itemIdReader;
        public UpdatedItemIdsReader(string elementName) : base(elementName) {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }
        public static UpdatedItemIdsReader Create(string elementName) {
            UpdatedItemIdsReader instance = ElementObjectRegistry.FindElement<UpdatedItemIdsReader>(elementName);
            if (instance == null) {
                instance = new UpdatedItemIdsReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ItemIdResponse response) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string text = name;
                    if (name != null && text == "UpdatedItemIds") {
                        XmlReader subtree = reader.ReadSubtree();
                        List<EmailAddress> list = new List<EmailAddress>();
                        while (HasMoreContent(subtree)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                string childName = subtree.LocalName;
                                string text2 = childName;
                                if (childName != null) {
                                    if (text2 == "ItemId") {
                                        // ItemIdReader is obtained through its own GetInstance
                                        // factory under the element name "ItemId", not through a
                                        // Create method.
                                        itemIdReader = ItemIdReader.GetInstance("ItemId");
                                        list.Add(itemIdReader.CreateAndRead(subtree.ReadSubtree()));
                                        SkipAttributesOfElement(reader, "ItemId");
                                    }
                                }
                            }
                            AdvanceReader(subtree);
                        }
                        // As in the other list readers here, an UpdatedItemIds element with no
                        // ItemId children sets ItemIds to an empty array.
                        response.ItemIds = list.ToArray();
                    }
                    else {
                        responseReader.ReadContent(reader, response);
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills a ReminderResponse with one ReminderEntry per Reminder child of Reminders, read by
    /// ReminderReader. Other elements go to ResponseMessageReader2.
    /// </summary>
    internal class RemindersReader : ElementReader<ReminderResponse> {
        private ResponseMessageReader2 responseReader;
        private ReminderReader reminderReader;
        public RemindersReader(string elementName) : base(elementName) {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }
        public static RemindersReader Create(string elementName) {
            RemindersReader instance = ElementObjectRegistry.FindElement<RemindersReader>(elementName);
            if (instance == null) {
                instance = new RemindersReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ReminderResponse response) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string text = name;
                    if (name != null && text == "Reminders") {
                        XmlReader subtree = reader.ReadSubtree();
                        List<ReminderEntry> list = new List<ReminderEntry>();
                        while (HasMoreContent(subtree)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                string childName = subtree.LocalName;
                                string text2 = childName;
                                if (childName != null) {
                                    if (text2 == "Reminder") {
                                        reminderReader = ReminderReader.Create("Reminder");
                                        // Each Reminder child is read through its own subtree. The
                                        // ReminderEntry returned by CreateAndRead is appended, so
                                        // the array keeps document order.
                                        list.Add(reminderReader.CreateAndRead(subtree.ReadSubtree()));
                                        SkipAttributesOfElement(reader, "Reminder");
                                    }
                                }
                            }
                            AdvanceReader(subtree);
                        }
                        // Replaces any earlier Reminders array; an empty Reminders element yields
                        // an empty array.
                        response.Reminders = list.ToArray();
                    }
                    else {
                        responseReader.ReadContent(reader, response);
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills one ReminderEntry through a switch on the local name. Text children are read only when
    /// the element is not empty, and names without a case are passed over.
    /// </summary>
    internal class ReminderReader : ElementReader<ReminderEntry> {
        private ItemIdReader itemIdReader;
        public ReminderReader(string elementName) : base(elementName) {}
        public static ReminderReader Create(string elementName) {
            ReminderReader instance = ElementObjectRegistry.FindElement<ReminderReader>(elementName);
            if (instance == null) {
                instance = new ReminderReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ReminderEntry reminder) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string value;
                    switch (reader.LocalName) {
                    case "Subject": {
                        // An empty <Subject/> leaves Subject as it was. Read moves onto the text
                        // node, whose Value is stored as read.
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string subject = reader.Value;
                            reminder.Subject = subject;
                        }
                        break;
                    }
                    case "Location": {
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            value = reader.Value;
                            reminder.Location = value;
                        }
                        break;
                    }
                    case "ReminderTime": {
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            value = reader.Value;
                            // Convert.ToDateTime parses with the current culture's rules, so the
                            // stored value depends on that culture and on any offset in the text.
                            // Text that cannot be parsed throws FormatException, and so does the
                            // empty text of <ReminderTime></ReminderTime>.
                            reminder.StartTime = Convert.ToDateTime(value);
                        }
                        break;
                    }
                    case "StartDate": {
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            value = reader.Value;
                            reminder.EndTime = Convert.ToDateTime(value);
                        }
                        break;
                    }
                    case "EndDate": {
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            value = reader.Value;
                            reminder.ReminderTime = Convert.ToDateTime(value);
                        }
                        break;
                    }
                    case "ItemId": {
                        itemIdReader = ItemIdReader.GetInstance("ItemId");
                        // Both ItemId and RecurringMasterItemId go through ItemIdReader, each
                        // instance fetched under its own element name, and each reads only its own
                        // subtree.
                        reminder.ItemId = itemIdReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "ItemId");
                        break;
                    }
                    case "RecurringMasterItemId": {
                        itemIdReader = ItemIdReader.GetInstance("RecurringMasterItemId");
                        reminder.FolderId = itemIdReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "RecurringMasterItemId");
                        break;
                    }
                    case "ReminderGroup": {
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            value = reader.Value;
                            reminder.Group = ReminderGroupTypeParser.ParseReminderGroupType(value);
                            reminder.IsDismissed = true;
                        }
                        break;
                    }
                    case "UID": {
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            value = reader.Value;
                            reminder.Text = value;
                        }
                        break;
                    }
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills a RoomListResponse. Each Room child of Rooms is read by RoomReader into a RoomList,
    /// and the array is stored in RoomLists. Other elements go to ResponseMessageReader2.
    /// </summary>
    internal class RoomsReader : ElementReader<RoomListResponse> {
        private ResponseMessageReader2 responseReader;
        private RoomReader roomReader;
        public RoomsReader(string elementName) : base(elementName) {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }
        public static RoomsReader Create(string elementName) {
            RoomsReader instance = ElementObjectRegistry.FindElement<RoomsReader>(elementName);
            if (instance == null) {
                instance = new RoomsReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, RoomListResponse response) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string text = name;
                    if (name != null && text == "Rooms") {
                        XmlReader subtree = reader.ReadSubtree();
                        List<RoomList> list = new List<RoomList>();
                        while (HasMoreContent(subtree)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                string childName = subtree.LocalName;
                                string text2 = childName;
                                if (childName != null) {
                                    if (text2 == "Room") {
                                        roomReader = RoomReader.Create("Room");
                                        list.Add(roomReader.CreateAndRead(subtree.ReadSubtree()));
                                        SkipAttributesOfElement(reader, "Room");
                                    }
                                }
                            }
                            AdvanceReader(subtree);
                        }
                        // RoomLists is replaced on every Rooms element; with no Room children it
                        // becomes an empty array.
                        response.RoomLists = list.ToArray();
                    }
                    else {
                        responseReader.ReadContent(reader, response);
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Reads the Id child of a room element into Mailbox through EmailAddressParser. RoomReader
    /// also drives it directly on that reader's current node.
    /// </summary>
    internal class RoomIdReader : ElementReader<RoomListBase> {
        private EmailAddressParser addressParser;
        public RoomIdReader(string elementName) : base(elementName) {}
        public static RoomIdReader Create(string elementName) {
            RoomIdReader instance = ElementObjectRegistry.FindElement<RoomIdReader>(elementName);
            if (instance == null) {
                instance = new RoomIdReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, RoomListBase room) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string text = name;
                    if (name != null) {
                        if (text == "Id") {
                            addressParser = EmailAddressParser.GetOrCreate("Id");
                            // A repeated Id overwrites Mailbox, so the last one is kept.
                            room.Mailbox = addressParser.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "Id");
                        }
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills a RoomList by handing every element or attribute node it meets to one RoomIdReader, so
    /// only Id children have any effect on the room.
    /// </summary>
    internal class RoomReader : ElementReader<RoomList> {
        private RoomIdReader roomIdReader;
        public RoomReader(string elementName) : base(elementName) {
            // Goes through the registry with a null name once, when this RoomReader is
            // constructed. The RoomList is passed where a RoomListBase is expected.
            roomIdReader = RoomIdReader.Create(null);
        }
        public static RoomReader Create(string elementName) {
            RoomReader instance = ElementObjectRegistry.FindElement<RoomReader>(elementName);
            if (instance == null) {
                instance = new RoomReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, RoomList room) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    // Called on the outer reader itself, not on a subtree, so RoomIdReader's own
                    // loop can move this same reader before control returns here.
                    roomIdReader.ReadContent(reader, room);
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills a RoomResponse. Each Address child of RoomLists is parsed by EmailAddressParser into a
    /// MailboxAddress, and the array is stored in Rooms.
    /// </summary>
    internal class RoomListsReader : ElementReader<RoomResponse> {
        private ResponseMessageReader2 responseReader;
        private EmailAddressParser addressParser;
        public RoomListsReader(string elementName) : base(elementName) {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }
        public static RoomListsReader Create(string elementName) {
            RoomListsReader instance = ElementObjectRegistry.FindElement<RoomListsReader>(elementName);
            if (instance == null) {
                instance = new RoomListsReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, RoomResponse response) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string text = name;
                    if (name != null && text == "RoomLists") {
                        XmlReader subtree = reader.ReadSubtree();
                        List<MailboxAddress> list = new List<MailboxAddress>();
                        while (HasMoreContent(subtree)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                string childName = subtree.LocalName;
                                string text2 = childName;
                                if (childName != null) {
                                    if (text2 == "Address") {
                                        addressParser = EmailAddressParser.GetOrCreate("Address");
                                        list.Add(addressParser.CreateAndRead(subtree.ReadSubtree()));
                                        SkipAttributesOfElement(reader, "Address");
                                    }
                                }
                            }
                            AdvanceReader(subtree);
                        }
                        // Rooms is replaced by this array, which is empty when RoomLists holds no
                        // Address children.
                        response.Rooms = list.ToArray();
                    }
                    else {
                        responseReader.ReadContent(reader, response);
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Has no elements of its own. Every element or attribute node inside a DeleteResponse is
    /// handed to ResponseMessageReader2 with the same response object.
    /// </summary>
    internal class IgnoredElementReader2 : ElementReader<DeleteResponse> {
        private ResponseMessageReader2 responseReader;
        public IgnoredElementReader2(string elementName) : base(elementName) {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }
        public static IgnoredElementReader2 Create(string elementName) {
            IgnoredElementReader2 instance = ElementObjectRegistry.FindElement<IgnoredElementReader2>(elementName);
            if (instance == null) {
                instance = new IgnoredElementReader2(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, DeleteResponse response) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    responseReader.ReadContent(reader, response);
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Same shape as IgnoredElementReader2, but for an UpdateResponse: all content goes to the
    /// shared response reader.
    /// </summary>
    internal class IgnoredElementReaderAlt : ElementReader<UpdateResponse> {
        private ResponseMessageReader2 responseReader;
        public IgnoredElementReaderAlt(string elementName) : base(elementName) {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }
        public static IgnoredElementReaderAlt Create(string elementName) {
            IgnoredElementReaderAlt instance = ElementObjectRegistry.FindElement<IgnoredElementReaderAlt>(elementName);
            if (instance == null) {
                instance = new IgnoredElementReaderAlt(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, UpdateResponse response) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    responseReader.ReadContent(reader, response);
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills a UserConfigurationResponse. The UserConfiguration element is read in full by
    /// UserConfigurationBodyReader into Configuration, and everything else goes to
    /// ResponseMessageReader2.
    /// </summary>
    internal class UserConfigurationResponseReader : ElementReader<UserConfigurationResponse> {
        private ResponseMessageReader2 responseReader;
        private UserConfigurationBodyReader bodyReader;
        public UserConfigurationResponseReader(string elementName) : base(elementName) {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }
        public static UserConfigurationResponseReader Create(string elementName) {
            UserConfigurationResponseReader instance = ElementObjectRegistry.FindElement<UserConfigurationResponseReader>(elementName);
            if (instance == null) {
                instance = new UserConfigurationResponseReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, UserConfigurationResponse response) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string text = name;
                    if (name != null && text == "UserConfiguration") {
                        bodyReader = UserConfigurationBodyReader.Create("UserConfiguration");
                        // A second UserConfiguration element would replace Configuration with a
                        // newly read object.
                        response.Configuration = bodyReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "UserConfiguration");
                    }
                    else {
                        responseReader.ReadContent(reader, response);
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591

    #pragma warning disable 1591
    /// <summary>
    /// Fills a UserConfiguration from its name, item id, dictionary entries and two base64
    /// payloads. Each branch handles one child element.
    /// </summary>
    internal class UserConfigurationBodyReader : ElementReader<UserConfiguration> {
        private NamedFolderReader nameReader;
        private ItemIdReader itemIdReader;
        private DictionaryEntryReader entryReader;
        public UserConfigurationBodyReader(string elementName) : base(elementName) {}
        public static UserConfigurationBodyReader Create(string elementName) {
            UserConfigurationBodyReader instance = ElementObjectRegistry.FindElement<UserConfigurationBodyReader>(elementName);
            if (instance == null) {
                instance = new UserConfigurationBodyReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, UserConfiguration configuration) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string binaryText;
                    XmlReader subtree;
                    List<DictionaryEntry> list;
                    string value;
                    string text = reader.LocalName;
                    string text2 = text;
                    if (text != null) {
                        if (text2 == "UserConfigurationName") {
                            nameReader = NamedFolderReader.GetCached("UserConfigurationName");
                            // The name element goes to the reader returned by
                            // NamedFolderReader.GetCached, and its result becomes Identity.
                            configuration.Identity = nameReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "UserConfigurationName");
                        }
                        else if (text2 == "ItemId") {
                            itemIdReader = ItemIdReader.GetInstance("ItemId");
                            configuration.ItemId = itemIdReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "ItemId");
                        }
                        else if (text2 == "Dictionary") {
                            // One DictionaryEntry is collected per DictionaryEntry child.
                            // Dictionary is then replaced by the new array, which is empty when
                            // none match.
                            subtree = reader.ReadSubtree();
                            list = new List<DictionaryEntry>();
                            while (HasMoreContent(subtree)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    value = subtree.LocalName;
                                    string text3 = value;
                                    if (value != null) {
                                        if (text3 == "DictionaryEntry") {
                                            entryReader = DictionaryEntryReader.Create("DictionaryEntry");
                                            list.Add(entryReader.CreateAndRead(subtree.ReadSubtree()));
                                            SkipAttributesOfElement(reader, "DictionaryEntry");
                                        }
                                    }
                                }
                                AdvanceReader(subtree);
                            }
                            configuration.Dictionary = list.ToArray();
                        }
                        else if (text2 == "XmlData") {
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                value = reader.Value;
                                // Base64 text is decoded into bytes; for example "AQID" gives the
                                // three bytes 1, 2, 3. <XmlData/> leaves XmlData unchanged,
                                // <XmlData></XmlData> yields an empty array, and text that is not
                                // valid base64 throws FormatException.
                                configuration.XmlData = Convert.FromBase64String(value);
                            }
                        }
                        else if (text2 == "BinaryData") {
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                binaryText = reader.Value;
                                // Decoded in the same way as XmlData, with the same outcomes for
                                // empty and invalid text.
                                configuration.BinaryData = Convert.FromBase64String(binaryText);
                            }
                        }
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
    #pragma warning restore 1591
}
