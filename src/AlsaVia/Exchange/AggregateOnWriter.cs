/*
 * Serializes an Aggregation into XML. It writes an optional wrapper element in the writer's
 * namespace, then an Aggregate enum value taken from Function, then one field reference chosen by
 * the runtime type of Field. Instances are shared through NamespacedObjectRegistry, where they are
 * looked up by namespace plus "/" plus element name. GetOrCreate is therefore the usual entry
 * point, and one object may serve many calls. GroupByAggregateWriter calls WriteContent directly
 * to emit its AggregateOn child.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class AggregateOnWriter : ElementWriter<Aggregation>
    {
        /// <summary>
        /// These three fields only hold the serializer fetched on the latest write of each path
        /// kind. Each WriteContent call fetches the serializer again and overwrites the field
        /// before using it, so no value carries from one call to the next.
        /// </summary>
        private ExtendedFieldUriSerializer extendedFieldUriSerializer;
        private DictionaryFieldUriSerializer dictionaryFieldUriSerializer;
        private UnindexedFieldUriSerializer unindexedFieldUriSerializer;
        public AggregateOnWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Looks up the key xmlNamespace + "/" + elementName, for example the types namespace
        /// followed by "/AggregateOn". A new writer is built and registered only when that lookup
        /// returns null.
        /// </summary>
        public static AggregateOnWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            AggregateOnWriter aggregateOnWriter = NamespacedObjectRegistry.FindObject<AggregateOnWriter>(xmlNamespace + "/" + elementName);
            if (aggregateOnWriter == null)
            {
                aggregateOnWriter = new AggregateOnWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(aggregateOnWriter);
            }
            return aggregateOnWriter;
        }

        public override void WriteContent(XmlWriter xmlWriter, Aggregation aggregation)
        {
            // A null ElementName means no wrapper is written, so the children go straight into
            // whatever element the caller has open. The same check guards the closing call, which
            // keeps the start and end calls paired.
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.PutEnumValue(xmlWriter, aggregation.Function, "Aggregate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (aggregation.Field != null)
            {
                // The type tests use exact GetType equality rather than "is". A subclass of any of
                // these path types matches no branch, so no field element is written for it, and a
                // Field of any other type is skipped the same way with no error.
                if (aggregation.Field.GetType() == typeof(ExtendedPropertyPath))
                {
                    this.extendedFieldUriSerializer = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.extendedFieldUriSerializer.WriteXml(xmlWriter, (ExtendedPropertyPath)aggregation.Field);
                }
                if (aggregation.Field.GetType() == typeof(DictionaryPropertyPath))
                {
                    this.dictionaryFieldUriSerializer = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.dictionaryFieldUriSerializer.WriteXml(xmlWriter, (DictionaryPropertyPath)aggregation.Field);
                }
                if (aggregation.Field.GetType() == typeof(UnindexedFieldPropertyPath))
                {
                    this.unindexedFieldUriSerializer = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.unindexedFieldUriSerializer.WriteXml(xmlWriter, (UnindexedFieldPropertyPath)aggregation.Field);
                }
            }
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
