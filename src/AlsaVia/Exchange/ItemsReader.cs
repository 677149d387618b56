/*
 * Reads an Items element into SettingOptions by dispatching each child element, by local name, to
 * a reader dedicated to that name. Every recognized child becomes one ItemBase added to a list
 * that starts from the items already in options. Each case fetches its reader from a static
 * factory, gives it a subtree limited to that child, and then calls SkipAttributesOfElement on the
 * outer reader. After the loop the combined list replaces options.Items, so repeated calls
 * accumulate items rather than replace them.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    class ItemsReader : ElementReader<SettingOptions>
    {
        /// <summary>
        /// Each field holds the reader last fetched for one element name; every case reassigns its
        /// field from the factory before using it, so the fields carry nothing from one element to
        /// the next.
        /// </summary>
        private AppointmentReader appointmentReader;
        private ItemInfoDeserializer itemInfoDeserializer;
        private MessageReader messageReader;
        private CalendarItemReader calendarItemReader;
        private CalendarItemReader2 calendarItemReader2;
        private ContactReader contactReader;
        private MeetingMessageReader meetingMessageReader;
        private MeetingProposalReader meetingProposalReader;
        private MeetingRequestReader meetingRequestReader;
        private ConversationReader2 conversationReader2;
        private TaskReader taskReader;
        private ContactGroupReader contactGroupReader;
        private ContactListReader contactListReader;
        private ReplyAllReader replyAllReader;
        private CopyItemReader copyItemReader;
        private DraftItemReader draftItemReader;
        private DeleteItemReader deleteItemReader;
        private ExtensionReader extensionReader;
        private ResponseReader2 responseReader2;
        private CalendarExtendedFieldReader calendarExtendedFieldReader;
        private ItemPropertyReader itemPropertyReader;
        private ContactReader3 contactReader3;

        public ItemsReader(string elementName) : base(elementName)
        {
        }

        /// <summary>
        /// Returns the reader registered for this element name, creating and registering a new one
        /// only when the registry lookup returns null.
        /// </summary>
        public static ItemsReader GetOrCreate(string elementName)
        {
            ItemsReader instance = ElementObjectRegistry.FindElement<ItemsReader>(elementName);
            if (instance == null)
            {
                instance = new ItemsReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(System.Xml.XmlReader xmlReader, SettingOptions options)
        {
            // When the base class reports that it positioned the reader on the Items element
            // itself, one advance moves to its first child.
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            List<ItemBase> list;
            // Seeding the list from the current options.Items lets new items be appended after
            // existing ones; for example, with 2 items already present and 3 recognized children
            // read, options.Items ends with 5 entries, the old 2 first.
            if (options.Items == null)
            {
                list = new List<ItemBase>();
            }
            else
            {
                list = new List<ItemBase>(options.Items);
            }
            // The do-while examines the current node before asking CanReadElement whether more of
            // the Items element remains, so a first child is never skipped.
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    // Attribute nodes are admitted along with elements, so an attribute whose
                    // local name matches a case is dispatched too; names not listed fall through
                    // without adding anything.
                    switch (xmlReader.LocalName)
                    {
                        case "MeetingMessage":
                            // MeetingMessage uses GetOrCreate, while most cases use GetInstance;
                            // in either case the returned reader builds one item from the child's
                            // subtree, and that item is added to the list.
                            this.meetingMessageReader = MeetingMessageReader.GetOrCreate("MeetingMessage");
                            // ReadSubtree confines the child reader to this element, so it cannot
                            // read past this element's end tag into the next item.
                            list.Add(this.meetingMessageReader.CreateAndRead(xmlReader.ReadSubtree()));
                            // The skip runs on the outer reader, with the element name, after the
                            // child reader has consumed the subtree, and before the common advance
                            // at the bottom of the loop.
                            SkipAttributesOfElement(xmlReader, "MeetingMessage");
                            break;
                        case "CalendarItem":
                            this.calendarItemReader2 = CalendarItemReader2.GetInstance("CalendarItem");
                            list.Add(this.calendarItemReader2.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "CalendarItem");
                            break;
                        case "AcceptSharingInvitation":
                            this.contactGroupReader = ContactGroupReader.GetInstance("AcceptSharingInvitation");
                            list.Add(this.contactGroupReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "AcceptSharingInvitation");
                            break;
                        case "MeetingResponse":
                            this.meetingProposalReader = MeetingProposalReader.GetInstance("MeetingResponse");
                            list.Add(this.meetingProposalReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "MeetingResponse");
                            break;
                        // Message, Contact, DistributionList and AcceptItem obtain their readers
                        // through GetOrCreate; the rest of the cases use GetInstance.
                        case "Message":
                            this.messageReader = MessageReader.GetOrCreate("Message");
                            list.Add(this.messageReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "Message");
                            break;
                        case "PostItem":
                            this.conversationReader2 = ConversationReader2.GetInstance("PostItem");
                            list.Add(this.conversationReader2.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "PostItem");
                            break;
                        case "PostReplyItem":
                            this.responseReader2 = ResponseReader2.GetInstance("PostReplyItem");
                            list.Add(this.responseReader2.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "PostReplyItem");
                            break;
                        // The element names passed to each factory match their case labels, so the
                        // readers are looked up or registered under those same names.
                        case "RemoveItem":
                            this.calendarExtendedFieldReader = CalendarExtendedFieldReader.GetInstance("RemoveItem");
                            list.Add(this.calendarExtendedFieldReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "RemoveItem");
                            break;
                        case "ReplyAllToItem":
                            this.draftItemReader = DraftItemReader.GetInstance("ReplyAllToItem");
                            list.Add(this.draftItemReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "ReplyAllToItem");
                            break;
                        case "ReplyToItem":
                            this.deleteItemReader = DeleteItemReader.GetInstance("ReplyToItem");
                            list.Add(this.deleteItemReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "ReplyToItem");
                            break;
                        case "SuppressReadReceipt":
                            this.contactListReader = ContactListReader.GetInstance("SuppressReadReceipt");
                            list.Add(this.contactListReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "SuppressReadReceipt");
                            break;
                        // Task follows the same fetch, read and skip sequence as every other case;
                        // only the reader type and the element name change.
                        case "Task":
                            this.taskReader = TaskReader.GetInstance("Task");
                            list.Add(this.taskReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "Task");
                            break;
                        case "TentativelyAcceptItem":
                            this.itemPropertyReader = ItemPropertyReader.GetInstance("TentativelyAcceptItem");
                            list.Add(this.itemPropertyReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "TentativelyAcceptItem");
                            break;
                        case "Contact":
                            this.contactReader = ContactReader.GetOrCreate("Contact");
                            list.Add(this.contactReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "Contact");
                            break;
                        case "MeetingRequest":
                            this.meetingRequestReader = MeetingRequestReader.GetInstance("MeetingRequest");
                            list.Add(this.meetingRequestReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "MeetingRequest");
                            break;
                        case "CancelCalendarItem":
                            this.replyAllReader = ReplyAllReader.GetInstance("CancelCalendarItem");
                            list.Add(this.replyAllReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "CancelCalendarItem");
                            break;
                        case "DeclineItem":
                            this.extensionReader = ExtensionReader.GetInstance("DeclineItem");
                            list.Add(this.extensionReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "DeclineItem");
                            break;
                        case "DistributionList":
                            this.contactReader3 = ContactReader3.GetOrCreate("DistributionList");
                            list.Add(this.contactReader3.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "DistributionList");
                            break;
                        case "ForwardItem":
                            this.copyItemReader = CopyItemReader.GetInstance("ForwardItem");
                            list.Add(this.copyItemReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "ForwardItem");
                            break;
                        // A plain Item element is handled like the specialized ones, through its
                        // own deserializer, and adds one entry to the list.
                        case "Item":
                            this.itemInfoDeserializer = ItemInfoDeserializer.GetInstance("Item");
                            list.Add(this.itemInfoDeserializer.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "Item");
                            break;
                        case "MeetingCancellation":
                            this.appointmentReader = AppointmentReader.GetInstance("MeetingCancellation");
                            list.Add(this.appointmentReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "MeetingCancellation");
                            break;
                        // AcceptItem is the last case; an element matching none of the labels
                        // leaves the list unchanged.
                        case "AcceptItem":
                            this.calendarItemReader = CalendarItemReader.GetOrCreate("AcceptItem");
                            list.Add(this.calendarItemReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "AcceptItem");
                            break;
                    }
                }
                // The reader is advanced here only when HasElementName holds; CanReadElement then
                // decides whether another child of Items remains.
                if (HasElementName)
                {
                    AdvanceReader(xmlReader);
                }
            }
            while (CanReadElement(xmlReader));
            // The accumulated list, including the items that were already present, replaces
            // options.Items as a new array; with no recognized children the result holds just the
            // earlier items, or is empty if there were none.
            options.Items = list.ToArray();
        }
    }
}
