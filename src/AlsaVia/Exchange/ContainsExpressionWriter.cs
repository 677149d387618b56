/*
 * Serializes a ContainsFilter in a fixed order. Base expression content from ExpressionWriter
 * comes first, then the optional ContainmentMode and ContainmentComparison enums. Next comes the
 * property path, in one of three field-URI forms chosen by its exact runtime type, and last the
 * Constant through ConstantValueWriter. Each nested serializer is fetched from its cache at the
 * moment it is needed.
 */
using System;
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class ContainsExpressionWriter : ElementWriter<ContainsFilter>
    {
        ExpressionWriter baseWriter;
        /// <summary>
        /// These serializer fields are assigned just before each use inside WriteXml. They carry
        /// nothing from one call to the next.
        /// </summary>
        ExtendedFieldUriSerializer extendedFieldUriSerializer;
        DictionaryFieldUriSerializer dictionaryFieldUriSerializer;
        UnindexedFieldUriSerializer unindexedFieldUriSerializer;
        ConstantValueWriter constantValueWriter;
        public ContainsExpressionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            baseWriter = ExpressionWriter.GetOrCreate(null, xmlNamespace);
        }

        public static ContainsExpressionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ContainsExpressionWriter instance = NamespacedObjectRegistry.FindObject<ContainsExpressionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ContainsExpressionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, ContainsFilter filter)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            baseWriter.WriteElement(xmlWriter, filter);
            // Mode and Comparison are each written only when their set flag is true. An unset mode
            // produces no ContainmentMode element rather than a default value.
            if (filter.IsModeSet)
            {
                ValueWriter.WriteEnum(xmlWriter, filter.Mode, "ContainmentMode", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (filter.IsComparisonSet)
            {
                ValueWriter.WriteEnum(xmlWriter, filter.Comparison, "ContainmentComparison", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            // A null Property skips the field URI entirely. The filter is then written with only
            // its base content, the flagged enums and the constant.
            if (filter.Property != null)
            {
                // The three tests compare exact runtime types, so at most one branch runs for a
                // given path. A subclass of any of these path types matches none of them, and no
                // field URI is written.
                if (filter.Property.GetType() == typeof(ExtendedPropertyPath))
                {
                    extendedFieldUriSerializer = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    extendedFieldUriSerializer.WriteXml(xmlWriter, (ExtendedPropertyPath)(object)filter.Property);
                }
                if (filter.Property.GetType() == typeof(DictionaryPropertyPath))
                {
                    dictionaryFieldUriSerializer = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    dictionaryFieldUriSerializer.WriteXml(xmlWriter, (DictionaryPropertyPath)(object)filter.Property);
                }
                if (filter.Property.GetType() == typeof(UnindexedFieldPropertyPath))
                {
                    unindexedFieldUriSerializer = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    unindexedFieldUriSerializer.WriteXml(xmlWriter, (UnindexedFieldPropertyPath)(object)filter.Property);
                }
            }
            // The constant is written last and only when present, as a Constant element wrapping
            // its Value.
            if (filter.Constant != null)
            {
                constantValueWriter = ConstantValueWriter.GetOrCreate("Constant", "http://schemas.microsoft.com/exchange/services/2006/types");
                constantValueWriter.WriteXml(xmlWriter, filter.Constant);
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
