/*
 * Serializes an AggregateGroupBy in three parts, in this order. First the sort-order part is
 * written through a nameless SortOrderElement, then a single field reference picked by the exact
 * type of Field, then an AggregateOn child built from Aggregation. The SortOrderElement is fetched
 * once at construction and kept, while the other helpers are fetched from their registries on
 * every write.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class GroupByAggregateWriter : ElementWriter<AggregateGroupBy>
    {
        /// <summary>
        /// This is fetched in the constructor with a null element name. As a result, the sort-order
        /// content it writes lands directly inside this writer's element, with no extra wrapper.
        /// </summary>
        private SortOrderElement groupByDefinitionWriter;
        /// <summary>
        /// These fields are overwritten on each call before they are used and hold no state between
        /// writes.
        /// </summary>
        private UnindexedFieldUriSerializer unindexedFieldUriSerializer;
        private ExtendedFieldUriSerializer extendedFieldUriSerializer;
        private DictionaryFieldUriSerializer dictionaryFieldUriSerializer;
        private AggregateOnWriter aggregateOnWriter;
        public GroupByAggregateWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            this.groupByDefinitionWriter = SortOrderElement.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// The constructor, and with it the SortOrderElement lookup, runs only on a registry miss.
        /// It therefore happens once for each registered namespace and element pair.
        /// </summary>
        public static GroupByAggregateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            GroupByAggregateWriter groupByAggregateWriter = NamespacedObjectRegistry.FindObject<GroupByAggregateWriter>(xmlNamespace + "/" + elementName);
            if (groupByAggregateWriter == null)
            {
                groupByAggregateWriter = new GroupByAggregateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(groupByAggregateWriter);
            }
            return groupByAggregateWriter;
        }

        public override void WriteContent(XmlWriter xmlWriter, AggregateGroupBy groupByPropertyXmlRequest)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The sort order is written before the field reference, so moving this call reorders
            // the output elements.
            this.groupByDefinitionWriter.WriteSortOrder(xmlWriter, groupByPropertyXmlRequest);
            if (groupByPropertyXmlRequest.Field != null)
            {
                // Matching is by exact type. A Field whose type is none of the three listed types,
                // including a subclass of one of them, writes no field element.
                if (groupByPropertyXmlRequest.Field.GetType() == typeof(UnindexedFieldPropertyPath))
                {
                    this.unindexedFieldUriSerializer = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.unindexedFieldUriSerializer.WriteXml(xmlWriter, (UnindexedFieldPropertyPath)groupByPropertyXmlRequest.Field);
                }
                if (groupByPropertyXmlRequest.Field.GetType() == typeof(ExtendedPropertyPath))
                {
                    this.extendedFieldUriSerializer = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.extendedFieldUriSerializer.WriteXml(xmlWriter, (ExtendedPropertyPath)groupByPropertyXmlRequest.Field);
                }
                if (groupByPropertyXmlRequest.Field.GetType() == typeof(DictionaryPropertyPath))
                {
                    this.dictionaryFieldUriSerializer = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.dictionaryFieldUriSerializer.WriteXml(xmlWriter, (DictionaryPropertyPath)groupByPropertyXmlRequest.Field);
                }
            }
            if (groupByPropertyXmlRequest.Aggregation != null)
            {
                this.aggregateOnWriter = AggregateOnWriter.GetOrCreate("AggregateOn", "http://schemas.microsoft.com/exchange/services/2006/types");
                // This calls WriteContent rather than WriteXml. AggregateOnWriter.WriteContent
                // opens its own element whenever its name is non-null, so a complete AggregateOn
                // element results.
                this.aggregateOnWriter.WriteContent(xmlWriter, groupByPropertyXmlRequest.Aggregation);
            }
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
