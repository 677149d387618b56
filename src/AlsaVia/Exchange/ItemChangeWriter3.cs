/*
 * Serializes one item change held in a RangeGrouping into XML: an optional wrapper element named
 * by ElementName, the shared update content from an ItemUpdateBaseWriter, then one typed item
 * element for Field. GetOrCreate caches writers in NamespacedObjectRegistry by namespace and name.
 * The constructor fetches the shared-content writer with a null name so its output nests directly
 * inside this element. Each typed branch fetches its child writer when it is used, with a fixed
 * element name in the Exchange types namespace, and stores it in a field. The start and end of the
 * wrapper are both gated on ElementName, so they stay balanced.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    /// <summary>
    /// Works the same way as the item wrapper writer: shared content, then at most one typed item
    /// element, picked by the exact type of Field.
    /// </summary>
    internal class ItemChangeWriter3 : ElementWriter<RangeGrouping>
    {
        
        /// <summary>
        /// Fetched once in the constructor and reused for every write; it is the only writer field
        /// that WriteXml never reassigns.
        /// </summary>
        private ItemUpdateBaseWriter baseWriter;
        
        /// <summary>
        /// This field and the ones below only keep the child writer fetched by the last matching
        /// branch. Each write fetches it again before use, so none of them needs to be set
        /// beforehand.
        /// </summary>
        private MessageWriter messageWriter;
        
        private CalendarItemWriter calendarItemWriter;
        
        private ContactWriter contactWriter;
        
        private DistributionListWriter distributionListWriter;
        
        private ItemWriter itemWriter;
        
        private CalendarEventWriter calendarEventWriter;
        
        private CalendarItemWriter2 calendarItemWriter2;
        
        private CalendarItemWriter3 calendarItemWriter3;
        
        private CalendarProposalWriter calendarProposalWriter;
        
        private MessageItemWriter messageItemWriter;
        
        private TaskItemWriter taskItemWriter;

        public ItemChangeWriter3(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            // A null name makes the shared content go straight into this element.
            baseWriter = ItemUpdateBaseWriter.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Cached under "namespace/elementName", one instance for each pair.
        /// </summary>
        public static ItemChangeWriter3 GetOrCreate(string elementName, string xmlNamespace)
        {
            // With namespace "ns" and name "Change", the key is "ns/Change". A null name gives
            // "ns/", which is a separate entry from any named writer.
            ItemChangeWriter3 writer = NamespacedObjectRegistry.FindObject<ItemChangeWriter3>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                // The constructor runs before registration, and it fetches the shared-content
                // writer through that writer's own registry lookup.
                writer = new ItemChangeWriter3(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, RangeGrouping grouping)
        {
            if (ElementName != null)
            {
                // The prefix comes from the registry for this writer's namespace. The child
                // elements below always use the fixed types namespace, whatever XmlNamespace is.
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The shared content always precedes the typed item element.
            baseWriter.WriteContent(xmlWriter, grouping);
            // A null Field writes only the shared content. An unlisted or derived type adds
            // nothing and raises no error.
            if (grouping.Field != null)
            {
                // The checks compare exact types, so only one branch can match. Their order sets
                // no priority.
                if (grouping.Field.GetType() == typeof(CalendarItemBase))
                {
                    messageWriter = MessageWriter.Create("Message", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // A Field of exact type CalendarItemBase is written as a Message element. A
                    // Field of a type derived from CalendarItemBase does not reach this branch.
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
                    // The child writers are not all called the same way. Some use WriteXml and
                    // others WriteContents or WriteContent, so swapping a writer type means
                    // matching its method too.
                    contactWriter.WriteContents(xmlWriter, (ContactItem2)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(ContactRecord))
                {
                    distributionListWriter = DistributionListWriter.GetOrCreate("DistributionList", "http://schemas.microsoft.com/exchange/services/2006/types");
                    distributionListWriter.WriteXml(xmlWriter, (ContactRecord)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(ItemBase))
                {
                    itemWriter = ItemWriter.Create("Item", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // Trace: with ElementName "Change" and a Field of exact type ItemBase, the
                    // output is the Change start tag, the shared content, an Item element, then
                    // the Change end tag.
                    itemWriter.WriteXml(xmlWriter, grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(DeferredItemState))
                {
                    calendarEventWriter = CalendarEventWriter.GetOrCreate("MeetingCancellation", "http://schemas.microsoft.com/exchange/services/2006/types");
                    calendarEventWriter.WriteContents(xmlWriter, (DeferredItemState)grouping.Field);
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
                if (grouping.Field.GetType() == typeof(BinaryAttachmentRecord))
                {
                    messageItemWriter = MessageItemWriter.Create("PostItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                    messageItemWriter.WriteContent(xmlWriter, (BinaryAttachmentRecord)grouping.Field);
                }
                if (grouping.Field.GetType() == typeof(TaskRecord))
                {
                    taskItemWriter = TaskItemWriter.Create("Task", "http://schemas.microsoft.com/exchange/services/2006/types");
                    taskItemWriter.WriteContent(xmlWriter, (TaskRecord)grouping.Field);
                }
            }
            if (ElementName != null)
            {
                // Closes the element opened at the top. Both steps are gated on the same check, so
                // a null name writes neither.
                xmlWriter.WriteEndElement();
            }
        }
    }
}
