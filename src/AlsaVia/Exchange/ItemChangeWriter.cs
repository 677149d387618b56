/*
 * Writes the item payload of one Create or Update item change. The runtime type of source.Item
 * selects one of eleven child writers, and each writes the item under a fixed element name such as
 * Contact, Task or Item. ItemChangesWriter calls it once per Create or Update entry. Child writers
 * come from two factory styles, GetOrCreate and Create, and are invoked through WriteXml,
 * WriteContents or WriteContent depending on the writer.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using AlsaVia.Exchange;
namespace AlsaVia.Exchange {
    internal class ItemChangeWriter : ElementWriter<ItemSource> {
        
        /// <summary>
        /// Each field holds the child writer last used for its type; WriteXml reassigns it right
        /// before every use, so nothing depends on a value left over from an earlier call.
        /// </summary>
        private CalendarEventWriter calendarEventWriter;
        private CalendarItemWriter2 calendarItemWriter2;
        private ContactWriter contactWriter;
        private CalendarItemWriter3 calendarItemWriter3;
        private CalendarProposalWriter calendarProposalWriter;
        private CalendarItemWriter calendarItemWriter;
        private DistributionListWriter distributionListWriter;
        private MessageWriter messageWriter;
        private MessageItemWriter messageItemWriter;
        private TaskItemWriter taskItemWriter;
        private ItemWriter itemWriter;
        public ItemChangeWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace) {
        }
        public static ItemChangeWriter GetOrCreate(string elementName, string xmlNamespace) {
            ItemChangeWriter writer = NamespacedObjectRegistry.FindObject<ItemChangeWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new ItemChangeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, ItemSource source) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null Item writes an empty wrapper element, or no output at all when the element
            // name is null.
            if ((source.Item != null)) {
                // The type tests compare exact runtime types, so an instance of a subclass matches
                // no branch and is dropped without error. Because each branch names a distinct
                // type, at most one of them runs.
                if ((source.Item.GetType() == typeof(DeferredItemState))) {
                    // DeferredItemState maps to MeetingCancellation and ExpiringDeferredItemState
                    // to MeetingResponse; the element name always comes from the literal here, not
                    // from the type name.
                    this.calendarEventWriter = CalendarEventWriter.GetOrCreate("MeetingCancellation", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.calendarEventWriter.WriteContents(writer, ((DeferredItemState)(source.Item)));
                }
                if ((source.Item.GetType() == typeof(ContactGroupItem))) {
                    this.calendarItemWriter2 = CalendarItemWriter2.GetOrCreate("MeetingMessage", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.calendarItemWriter2.WriteContents(writer, ((ContactGroupItem)(source.Item)));
                }
                if ((source.Item.GetType() == typeof(ContactItem2))) {
                    this.contactWriter = ContactWriter.GetOrCreate("Contact", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.contactWriter.WriteContents(writer, ((ContactItem2)(source.Item)));
                }
                if ((source.Item.GetType() == typeof(CalendarEventRecord))) {
                    this.calendarItemWriter3 = CalendarItemWriter3.Create("MeetingRequest", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.calendarItemWriter3.WriteContent(writer, ((CalendarEventRecord)(source.Item)));
                }
                if ((source.Item.GetType() == typeof(ExpiringDeferredItemState))) {
                    this.calendarProposalWriter = CalendarProposalWriter.GetOrCreate("MeetingResponse", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.calendarProposalWriter.WriteContents(writer, ((ExpiringDeferredItemState)(source.Item)));
                }
                // Only an object whose type is exactly CalendarItem2 reaches the CalendarItem
                // element; a CalendarItemBase goes to the Message element instead.
                if ((source.Item.GetType() == typeof(CalendarItem2))) {
                    this.calendarItemWriter = CalendarItemWriter.Create("CalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.calendarItemWriter.WriteXml(writer, ((CalendarItem2)(source.Item)));
                }
                // ContactRecord is written as DistributionList; supporting a new type means adding
                // both its type test and its element name in this chain.
                if ((source.Item.GetType() == typeof(ContactRecord))) {
                    this.distributionListWriter = DistributionListWriter.GetOrCreate("DistributionList", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.distributionListWriter.WriteXml(writer, ((ContactRecord)(source.Item)));
                }
                if ((source.Item.GetType() == typeof(CalendarItemBase))) {
                    // CalendarItemBase maps to Message, and BinaryAttachmentRecord further down
                    // maps to PostItem.
                    this.messageWriter = MessageWriter.Create("Message", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.messageWriter.WriteXml(writer, ((CalendarItemBase)(source.Item)));
                }
                if ((source.Item.GetType() == typeof(BinaryAttachmentRecord))) {
                    this.messageItemWriter = MessageItemWriter.Create("PostItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.messageItemWriter.WriteContent(writer, ((BinaryAttachmentRecord)(source.Item)));
                }
                if ((source.Item.GetType() == typeof(TaskRecord))) {
                    this.taskItemWriter = TaskItemWriter.Create("Task", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.taskItemWriter.WriteContent(writer, ((TaskRecord)(source.Item)));
                }
                // ItemBase is checked last, but the order of these tests has no effect, since they
                // are exact matches rather than is-checks, and this branch does not act as a
                // catch-all.
                if ((source.Item.GetType() == typeof(ItemBase))) {
                    this.itemWriter = ItemWriter.Create("Item", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.itemWriter.WriteXml(writer, ((ItemBase)(source.Item)));
                }
            }
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
