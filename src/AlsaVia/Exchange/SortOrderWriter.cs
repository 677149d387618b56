/*
 * Serializes a SortOrder as an Order enum taken from Direction, followed by one field reference
 * picked by the exact runtime type of Field, inside an optional named wrapper. The three field URI
 * serializers are fetched by name on each write, and the writer itself is shared via
 * NamespacedObjectRegistry.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class SortOrderWriter : ElementWriter<SortOrder>
    {
        /// <summary>
        /// These fields are reassigned each time the matching branch runs and carry nothing between
        /// calls.
        /// </summary>
        private ExtendedFieldUriSerializer extendedFieldUriSerializer;
        private UnindexedFieldUriSerializer unindexedFieldUriSerializer;
        private DictionaryFieldUriSerializer dictionaryFieldUriSerializer;
        public SortOrderWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Uses the key xmlNamespace + "/" + elementName, for example the types namespace followed
        /// by "/FieldOrder". A new writer is constructed and registered only when the lookup
        /// returns null.
        /// </summary>
        public static SortOrderWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SortOrderWriter sortOrderWriter = NamespacedObjectRegistry.FindObject<SortOrderWriter>(xmlNamespace + "/" + elementName);
            if (sortOrderWriter == null)
            {
                sortOrderWriter = new SortOrderWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(sortOrderWriter);
            }
            return sortOrderWriter;
        }

        public override void WriteContent(XmlWriter xmlWriter, SortOrder sortOrder)
        {
            // A null ElementName writes Order and the field reference directly into the caller's
            // open element. The closing check mirrors this one.
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Order is always written first, whether or not Field is set.
            ValueWriter.PutEnumValue(xmlWriter, sortOrder.Direction, "Order", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // When Field is null, only Order is written. Because the checks compare exact types, a
            // subclass or any other path type also yields no field element.
            if (sortOrder.Field != null)
            {
                if (sortOrder.Field.GetType() == typeof(ExtendedPropertyPath))
                {
                    this.extendedFieldUriSerializer = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.extendedFieldUriSerializer.WriteXml(xmlWriter, (ExtendedPropertyPath)sortOrder.Field);
                }
                if (sortOrder.Field.GetType() == typeof(UnindexedFieldPropertyPath))
                {
                    this.unindexedFieldUriSerializer = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.unindexedFieldUriSerializer.WriteXml(xmlWriter, (UnindexedFieldPropertyPath)sortOrder.Field);
                }
                if (sortOrder.Field.GetType() == typeof(DictionaryPropertyPath))
                {
                    this.dictionaryFieldUriSerializer = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.dictionaryFieldUriSerializer.WriteXml(xmlWriter, (DictionaryPropertyPath)sortOrder.Field);
                }
            }
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
