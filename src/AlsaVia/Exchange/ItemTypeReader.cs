/*
 * Fills an ItemAttachment by recognising which kind of item element it wraps and reading that
 * element with the matching reader. The reader is fetched from the pool under the element's own
 * name, and the result goes into attachment.Item. Names that are not item kinds go to a shared
 * AttachmentReader, which fills the attachment's own fields on the same object. Instances are
 * pooled per element name through ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
    internal class ItemTypeReader : ElementReader<ItemAttachment> {
        /// <summary>
        /// Fetched once in the constructor with a null name; it handles every element that is not
        /// one of the item kinds below.
        /// </summary>
        private AttachmentReader attachmentReader;
        /// <summary>
        /// The item reader fields are reassigned from the pool inside their cases, so only the item
        /// kinds actually met create a reader.
        /// </summary>
        private MeetingMessageReader meetingMessageReader;
        private AppointmentReader appointmentReader;
        private CalendarItemReader2 calendarItemReader;
        private ContactReader contactReader;
        private ItemInfoDeserializer itemReader;
        private MeetingProposalReader meetingProposalReader;
        private MeetingRequestReader meetingRequestReader;
        private MessageReader messageReader;
        private ConversationReader2 conversationReader;
        private TaskReader taskReader;
        public ItemTypeReader(string elementName) : base(elementName) {
            attachmentReader = AttachmentReader.GetOrCreate(null);
        }
        /// <summary>
        /// Asks the registry first and constructs and registers a new instance only when
        /// FindElement returns null.
        /// </summary>
        public static ItemTypeReader GetInstance(string elementName) {
            ItemTypeReader instance = ElementObjectRegistry.FindElement<ItemTypeReader>(elementName);
            if (instance == null) {
                instance = new ItemTypeReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ItemAttachment attachment) {
            // When ReadUntilElement reports true, the reader is stepped once. The do-while then
            // processes the current node at least once.
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    // Every item case assigns attachment.Item. If an attachment element holds more
                    // than one item element, the one read last is kept.
                    switch (reader.LocalName) {
                        case "MeetingMessage":
                            meetingMessageReader = MeetingMessageReader.GetOrCreate("MeetingMessage");
                            attachment.Item = meetingMessageReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "MeetingMessage");
                            break;
                        case "MeetingCancellation":
                            // MeetingCancellation is read by an AppointmentReader and PostItem by
                            // ConversationReader2, each pooled under that element name.
                            appointmentReader = AppointmentReader.GetInstance("MeetingCancellation");
                            attachment.Item = appointmentReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "MeetingCancellation");
                            break;
                        case "CalendarItem":
                            // CalendarItem goes through CalendarItemReader2.GetInstance, so a
                            // calendar item inside an attachment is parsed by the same code as a
                            // top-level one.
                            calendarItemReader = CalendarItemReader2.GetInstance("CalendarItem");
                            attachment.Item = calendarItemReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "CalendarItem");
                            break;
                        case "Contact":
                            contactReader = ContactReader.GetOrCreate("Contact");
                            attachment.Item = contactReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "Contact");
                            break;
                        case "Item":
                            // Item is read by an ItemInfoDeserializer pooled under the name Item.
                            // This is a separate registry entry from the null-named one that
                            // CalendarItemReader2 keeps as its fallback.
                            itemReader = ItemInfoDeserializer.GetInstance("Item");
                            // Each item reader gets a subtree reader, which confines it to that
                            // one item element.
                            attachment.Item = itemReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "Item");
                            break;
                        case "MeetingResponse":
                            meetingProposalReader = MeetingProposalReader.GetInstance("MeetingResponse");
                            attachment.Item = meetingProposalReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "MeetingResponse");
                            break;
                        case "MeetingRequest":
                            meetingRequestReader = MeetingRequestReader.GetInstance("MeetingRequest");
                            attachment.Item = meetingRequestReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "MeetingRequest");
                            break;
                        case "Message":
                            messageReader = MessageReader.GetOrCreate("Message");
                            attachment.Item = messageReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "Message");
                            break;
                        case "PostItem":
                            conversationReader = ConversationReader2.GetInstance("PostItem");
                            attachment.Item = conversationReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "PostItem");
                            break;
                        case "Task":
                            taskReader = TaskReader.GetInstance("Task");
                            attachment.Item = taskReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "Task");
                            break;
                        default:
                            // Delegation passes the live reader, so the loop resumes from wherever
                            // AttachmentReader leaves it.
                            attachmentReader.ReadContent(reader, attachment);
                            break;
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
}
