/*
 * Writes a FieldGrouping as an item update that carries an item. The shared ItemUpdateBaseWriter
 * content comes first. The item in Field is then written as one item element chosen by its exact
 * runtime type, all inside an optional outer element. The eleven branches each map one item type
 * to its own writer and element name. A null Field, or a Field of an unlisted type, leaves only
 * the base content.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ItemWrapperWriter : ElementWriter<FieldGrouping>
    {
        
        /// <summary>
        /// Shares the ItemUpdateBaseWriter instance that the registry holds for this namespace and
        /// a null name.
        /// </summary>
        private ItemUpdateBaseWriter baseWriter;
        
        /// <summary>
        /// The item writer fields are assigned inside WriteXml on each matching write and otherwise
        /// stay null; only the one matching the current Field is touched per call.
        /// </summary>
        private TaskItemWriter taskItemWriter;
        
        private MessageItemWriter messageItemWriter;
        
        private ItemWriter itemWriter;
        
        private CalendarEventWriter calendarEventWriter;
        
        private MessageWriter messageWriter;
        
        private CalendarItemWriter calendarItemWriter;
        
        private ContactWriter contactWriter;
        
        private DistributionListWriter distributionListWriter;
        
        private CalendarItemWriter2 calendarItemWriter2;
        
        private CalendarItemWriter3 calendarItemWriter3;
        
        private CalendarProposalWriter calendarProposalWriter;

        public ItemWrapperWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            baseWriter = ItemUpdateBaseWriter.GetOrCreate(null, xmlNamespace);
        }

        public static ItemWrapperWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemWrapperWriter writer = NamespacedObjectRegistry.FindObject<ItemWrapperWriter>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new ItemWrapperWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, FieldGrouping grouping)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The base content must come before the item element; moving this call after the type
            // dispatch changes the child order.
            baseWriter.WriteContent(xmlWriter, grouping);
            if (grouping.Field != null)
            {
                // Comparison is by exact type, so a Field whose type only derives from a listed
                // type matches no branch. Because the listed types are distinct, at most one
                // branch runs per call.
                if (grouping.Field.GetType() == typeof(TaskRecord))
                {
                    // Writers here are obtained through Create or GetOrCreate, and they write
                    // through WriteContent, WriteContents or WriteXml. Each call pairs with its
                    // own writer's method, so swapping a writer means matching its method too.
                    taskItemWriter = TaskItemWriter.Create("Task", "http://schemas.microsoft.com/exchange/services/2006/types");
                    taskItemWriter.WriteContent(xmlWriter, (TaskRecord)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(BinaryAttachmentRecord))
                {
                    messageItemWriter = MessageItemWriter.Create("PostItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                    messageItemWriter.WriteContent(xmlWriter, (BinaryAttachmentRecord)grouping.Field);
                }
                // Only a Field whose runtime type is exactly ItemBase lands here. It is passed
                // without a cast, so ItemWriter.WriteXml accepts the declared type of Field.
                if (grouping.Field.GetType() == typeof(ItemBase))
                {
                    itemWriter = ItemWriter.Create("Item", "http://schemas.microsoft.com/exchange/services/2006/types");
                    itemWriter.WriteXml(xmlWriter, grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(DeferredItemState))
                {
                    calendarEventWriter = CalendarEventWriter.GetOrCreate("MeetingCancellation", "http://schemas.microsoft.com/exchange/services/2006/types");
                    calendarEventWriter.WriteContents(xmlWriter, (DeferredItemState)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(CalendarItemBase))
                {
                    messageWriter = MessageWriter.Create("Message", "http://schemas.microsoft.com/exchange/services/2006/types");
                    messageWriter.WriteXml(xmlWriter, (CalendarItemBase)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(CalendarItem2))
                {
                    calendarItemWriter = CalendarItemWriter.Create("CalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                    calendarItemWriter.WriteXml(xmlWriter, (CalendarItem2)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(ContactItem2))
                {
                    contactWriter = ContactWriter.GetOrCreate("Contact", "http://schemas.microsoft.com/exchange/services/2006/types");
                    contactWriter.WriteContents(xmlWriter, (ContactItem2)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(ContactRecord))
                {
                    distributionListWriter = DistributionListWriter.GetOrCreate("DistributionList", "http://schemas.microsoft.com/exchange/services/2006/types");
                    distributionListWriter.WriteXml(xmlWriter, (ContactRecord)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(ContactGroupItem))
                {
                    calendarItemWriter2 = CalendarItemWriter2.GetOrCreate("MeetingMessage", "http://schemas.microsoft.com/exchange/services/2006/types");
                    calendarItemWriter2.WriteContents(xmlWriter, (ContactGroupItem)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(CalendarEventRecord))
                {
                    calendarItemWriter3 = CalendarItemWriter3.Create("MeetingRequest", "http://schemas.microsoft.com/exchange/services/2006/types");
                    calendarItemWriter3.WriteContent(xmlWriter, (CalendarEventRecord)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(ExpiringDeferredItemState))
                {
                    calendarProposalWriter = CalendarProposalWriter.GetOrCreate("MeetingResponse", "http://schemas.microsoft.com/exchange/services/2006/types");
                    calendarProposalWriter.WriteContents(xmlWriter, (ExpiringDeferredItemState)grouping.Field);
                }
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
