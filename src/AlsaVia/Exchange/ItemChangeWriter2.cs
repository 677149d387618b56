/*
 * Writes a GroupingSpec as an item-update element. It first writes one identifier chosen by the
 * exact runtime type of Source, then an Updates list in which each GroupingBase becomes
 * SetItemField, AppendToItemField or DeleteItemField according to its exact type. The element
 * names are passed into registry-shared helper writers on each call. Entries in Groupings keep
 * their list order in the output.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ItemChangeWriter2 : ElementWriter<GroupingSpec>
    {
        /// <summary>
        /// These are scratch references, each refetched and overwritten on the call that needs it.
        /// </summary>
        private ItemIdWriter itemIdWriter;
        private OccurrenceItemIdWriter occurrenceItemIdWriter;
        private RecurringMasterItemIdWriter recurringMasterItemIdWriter;
        private ItemChangeWriter3 itemChangeWriter3;
        private ItemWrapperWriter itemWrapperWriter;
        private ItemUpdateWriter itemUpdateWriter;
        public ItemChangeWriter2(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {

        }

        /// <summary>
        /// Shares one instance per namespace + "/" + elementName key; construction and registration
        /// happen only when the lookup fails.
        /// </summary>
        public static ItemChangeWriter2 GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemChangeWriter2 itemChangeWriter2 = NamespacedObjectRegistry.FindObject<ItemChangeWriter2>(xmlNamespace + "/" + elementName);
            if (itemChangeWriter2 == null)
            {
                itemChangeWriter2 = new ItemChangeWriter2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(itemChangeWriter2);
            }
            return itemChangeWriter2;
        }

        public override void WriteContent(XmlWriter xmlWriter, GroupingSpec updateItemXmlRequest)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Source types are matched by exact equality. EmailAddress yields an ItemId element,
            // ItemReference yields RecurringMasterItemId, and AttachmentReference yields
            // OccurrenceItemId. Any other type, including a subclass, writes no identifier.
            if (updateItemXmlRequest.Source != null)
            {
                if (updateItemXmlRequest.Source.GetType() == typeof(EmailAddress))
                {
                    this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.itemIdWriter.WriteXml(xmlWriter, (EmailAddress)updateItemXmlRequest.Source);
                }
                if (updateItemXmlRequest.Source.GetType() == typeof(ItemReference))
                {
                    this.occurrenceItemIdWriter = OccurrenceItemIdWriter.GetOrCreate("RecurringMasterItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.occurrenceItemIdWriter.WriteXml(xmlWriter, (ItemReference)updateItemXmlRequest.Source);
                }
                if (updateItemXmlRequest.Source.GetType() == typeof(AttachmentReference))
                {
                    this.recurringMasterItemIdWriter = RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.recurringMasterItemIdWriter.WriteXml(xmlWriter, (AttachmentReference)updateItemXmlRequest.Source);
                }
            }
            // A null Groupings omits Updates, while an empty list writes an empty Updates element.
            if (updateItemXmlRequest.Groupings != null)
            {
                xmlWriter.WriteStartElement("t", "Updates", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (GroupingBase itemChange in updateItemXmlRequest.Groupings)
                {
                    // RangeGrouping becomes SetItemField, FieldGrouping becomes AppendToItemField
                    // and EmptyGrouping becomes DeleteItemField. Any other GroupingBase type is
                    // skipped without error, so a list of three changes where one is an unlisted
                    // subclass yields two children.
                    if (itemChange.GetType() == typeof(RangeGrouping))
                    {
                        this.itemChangeWriter3 = ItemChangeWriter3.GetOrCreate("SetItemField", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.itemChangeWriter3.WriteXml(xmlWriter, (RangeGrouping)itemChange);
                    }
                    if (itemChange.GetType() == typeof(FieldGrouping))
                    {
                        this.itemWrapperWriter = ItemWrapperWriter.GetOrCreate("AppendToItemField", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.itemWrapperWriter.WriteXml(xmlWriter, (FieldGrouping)itemChange);
                    }
                    if (itemChange.GetType() == typeof(EmptyGrouping))
                    {
                        this.itemUpdateWriter = ItemUpdateWriter.GetOrCreate("DeleteItemField", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.itemUpdateWriter.WriteXml(xmlWriter, (EmptyGrouping)itemChange);
                    }
                }
                xmlWriter.WriteEndElement();
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
