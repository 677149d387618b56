/*
 * Reads the item payload of a Create or Update change into an ItemSource. The child element's name
 * selects one of eleven item readers, from Message and CalendarItem to Task and the generic Item.
 * Each reader is fetched by that name and handed the element's subtree, and the object it returns
 * is stored in source.Item. Elements with other names add nothing, and the loop moves on to the
 * next node.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    using AlsaVia.Exchange;

    /// <summary>
    /// Converts XML nodes to class objects. Backing code for web services.
    /// </summary>
    internal class ItemPayloadReader : ElementReader<ItemSource>
    {
        /// <summary>
        /// One field per item kind. Each is reassigned from GetInstance or GetOrCreate when its
        /// element is met, so a field reflects only the last element of that kind read.
        /// </summary>
        private AppointmentReader meetingCancellationReader;
        private MeetingMessageReader meetingMessageReader;
        private ContactReader contactReader;
        private MeetingRequestReader meetingRequestReader;
        private MeetingProposalReader meetingResponseReader;
        private CalendarItemReader2 calendarItemReader;
        private ContactReader3 distributionListReader;
        private MessageReader messageReader;
        private ConversationReader2 postItemReader;
        private TaskReader taskReader;
        private ItemInfoDeserializer itemReader;

        public ItemPayloadReader(string elementName) :
            base(elementName)
        {
        }

        public static ItemPayloadReader GetOrCreate(string elementName)
        {
            ItemPayloadReader reader = ElementObjectRegistry.FindElement<ItemPayloadReader>(elementName);
            if (reader == null)
            {
                reader = new ItemPayloadReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }


        /// <summary>
        /// All eleven cases assign the same Item property, so a payload with more than one item
        /// element keeps only the last. With none, Item keeps its previous value.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, ItemSource source)
        {
            // A true result from ReadUntilElement means one extra advance is made before the first
            // node is checked. The do-while body always runs once.
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            do
            {
                // Only element and attribute nodes reach the switch. Text, whitespace and end-tag
                // nodes go straight to the advance check.
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "MeetingCancellation":
                            // MeetingCancellation is read by AppointmentReader, so the stored
                            // object is whatever that reader builds.
                            meetingCancellationReader = AppointmentReader.GetInstance("MeetingCancellation");
                            source.Item = meetingCancellationReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "MeetingCancellation");
                            break;
                        case "MeetingMessage":
                            meetingMessageReader = MeetingMessageReader.GetOrCreate("MeetingMessage");
                            source.Item = meetingMessageReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "MeetingMessage");
                            break;
                        case "Contact":
                            contactReader = ContactReader.GetOrCreate("Contact");
                            source.Item = contactReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "Contact");
                            break;
                        case "MeetingRequest":
                            meetingRequestReader = MeetingRequestReader.GetInstance("MeetingRequest");
                            source.Item = meetingRequestReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "MeetingRequest");
                            break;
                        case "MeetingResponse":
                            meetingResponseReader = MeetingProposalReader.GetInstance("MeetingResponse");
                            source.Item = meetingResponseReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "MeetingResponse");
                            break;
                        case "CalendarItem":
                            calendarItemReader = CalendarItemReader2.GetInstance("CalendarItem");
                            // The subtree reader stops the child reader at this element's end tag,
                            // so it cannot consume the following siblings.
                            source.Item = calendarItemReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "CalendarItem");
                            break;
                        case "DistributionList":
                            distributionListReader = ContactReader3.GetOrCreate("DistributionList");
                            source.Item = distributionListReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "DistributionList");
                            break;
                        case "Message":
                            messageReader = MessageReader.GetOrCreate("Message");
                            source.Item = messageReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "Message");
                            break;
                        case "PostItem":
                            // PostItem elements are read by ConversationReader2 and
                            // DistributionList by ContactReader3. The element name, not the reader
                            // class, decides which registered instance is used.
                            postItemReader = ConversationReader2.GetInstance("PostItem");
                            source.Item = postItemReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "PostItem");
                            break;
                        case "Task":
                            taskReader = TaskReader.GetInstance("Task");
                            source.Item = taskReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "Task");
                            break;
                        case "Item":
                            // Item is the general item kind. It is checked last, but the order of
                            // cases does not affect which one matches, since each tests a distinct
                            // name.
                            itemReader = ItemInfoDeserializer.GetInstance("Item");
                            source.Item = itemReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "Item");
                            break;
                    }
                }
                // When HasElementName is true, the reader moves to the next node before
                // CanReadElement decides whether to continue.
                if (HasElementName)
                {
                    AdvanceReader(xmlReader);
                }
            }
            while (CanReadElement(xmlReader));
        }
    }
}
