/*
 * Writes an ItemDisplayOptions as an item response shape. BaseShape is always written first. A run
 * of optional elements follows, each gated by its own boolean on the options, with
 * InlineImageUrlTemplate written unconditionally among them. Last comes an AdditionalProperties
 * list of property paths, each written by a writer picked from its exact runtime type. Output
 * order is the order of these calls, so reordering them changes the element order in the output.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ItemResponseShapeWriter : ElementWriter<ItemDisplayOptions>
    {
        
        /// <summary>
        /// These path writers are fetched from the registry during each write and hold only the one
        /// used last; the constructor sets none of them.
        /// </summary>
        private PathWriter pathWriter;
        
        private ExtendedFieldUriSerializer extendedFieldUriSerializer;
        
        private UnindexedFieldUriSerializer unindexedFieldUriSerializer;
        
        private DictionaryFieldUriSerializer dictionaryFieldUriSerializer;

        public ItemResponseShapeWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
        }

        public static ItemResponseShapeWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemResponseShapeWriter writer = NamespacedObjectRegistry.FindObject<ItemResponseShapeWriter>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new ItemResponseShapeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, ItemDisplayOptions options)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            ValueWriter.WriteEnum(xmlWriter, options.ShapeName, "BaseShape", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Each flag decides only whether its element appears, while the value comes from a
            // different member. With IncludeHeaders true and IncludeBody false, IncludeMimeContent
            // is written as false. With IncludeHeaders false, the element is omitted whatever
            // IncludeBody holds.
            if (options.IncludeHeaders)
            {
                ValueWriter.WriteBool(xmlWriter, options.IncludeBody, "IncludeMimeContent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (options.IncludeAttachments)
            {
                ValueWriter.WriteEnum(xmlWriter, options.BodyType, "BodyType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (options.IncludePreview)
            {
                ValueWriter.WriteEnum(xmlWriter, options.PreviewBodyType, "UniqueBodyType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (options.IncludeInline)
            {
                ValueWriter.WriteEnum(xmlWriter, options.FallbackBodyType, "NormalizedBodyType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (options.Sanitize)
            {
                ValueWriter.WriteBool(xmlWriter, options.Truncate, "FilterHtmlContent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (options.ShowSignature)
            {
                ValueWriter.WriteBool(xmlWriter, options.ShowQuoted, "ConvertHtmlCodePageToUTF8", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // This call is gated by no flag, so it runs on every write whatever Charset holds.
            ValueWriter.WriteString(xmlWriter, options.Charset, "InlineImageUrlTemplate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (options.AllowScripts)
            {
                ValueWriter.WriteBool(xmlWriter, options.AllowRemote, "BlockExternalImages", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (options.AllowLinks)
            {
                ValueWriter.WriteBool(xmlWriter, options.AllowImages, "AddBlankTargetToLinks", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (options.Compact)
            {
                // MaxLength is written only when Compact is true; with Compact false, no
                // MaximumBodySize element appears at all.
                ValueWriter.WriteInt(xmlWriter, options.MaxLength, "MaximumBodySize", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // A null Items omits AdditionalProperties entirely. An empty list still writes the
            // element, with no children.
            if (options.Items != null)
            {
                xmlWriter.WriteStartElement("t", "AdditionalProperties", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (PropertyPath path in options.Items)
                {
                    // Only a path whose exact type is PropertyPath reaches PathWriter. The three
                    // subclasses go to their own serializers below, and a path of any other exact
                    // type writes nothing. Because the types are distinct, at most one branch runs
                    // per path.
                    if (path.GetType() == typeof(PropertyPath))
                    {
                        pathWriter = PathWriter.GetOrCreate("Path", "http://schemas.microsoft.com/exchange/services/2006/types");
                        // PathWriter is driven through WriteElement, while the three subclass
                        // serializers use WriteXml and are obtained with GetCached rather than
                        // GetOrCreate.
                        pathWriter.WriteElement(xmlWriter, path);
                    }
                    if (path.GetType() == typeof(ExtendedPropertyPath))
                    {
                        extendedFieldUriSerializer = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        extendedFieldUriSerializer.WriteXml(xmlWriter, (ExtendedPropertyPath)path);
                    }
                    if (path.GetType() == typeof(UnindexedFieldPropertyPath))
                    {
                        unindexedFieldUriSerializer = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        unindexedFieldUriSerializer.WriteXml(xmlWriter, (UnindexedFieldPropertyPath)path);
                    }
                    if (path.GetType() == typeof(DictionaryPropertyPath))
                    {
                        dictionaryFieldUriSerializer = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        dictionaryFieldUriSerializer.WriteXml(xmlWriter, (DictionaryPropertyPath)path);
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
