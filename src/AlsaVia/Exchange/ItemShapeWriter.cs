/*
 * Serializes a ShapeSet as a BaseShape enum plus an optional AdditionalProperties list, wrapping
 * both in a named element when ElementName is set. Each path in Items is routed on its exact
 * runtime type to the unindexed, extended or dictionary field URI serializer, or to PathWriter for
 * a bare PropertyPath. The output follows list order. Instances are shared through
 * NamespacedObjectRegistry, keyed by namespace and element name.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ItemShapeWriter : ElementWriter<ShapeSet>
    {
        /// <summary>
        /// These fields only hold the last helper fetched for each path kind; each is reassigned
        /// inside the loop right before use.
        /// </summary>
        private UnindexedFieldUriSerializer unindexedFieldUriSerializer;
        private ExtendedFieldUriSerializer extendedFieldUriSerializer;
        private PathWriter pathWriter;
        private DictionaryFieldUriSerializer dictionaryFieldUriSerializer;
        public ItemShapeWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Looks up namespace + "/" + elementName and builds and registers a new writer only when
        /// nothing is found.
        /// </summary>
        public static ItemShapeWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemShapeWriter itemShapeWriter = NamespacedObjectRegistry.FindObject<ItemShapeWriter>(xmlNamespace + "/" + elementName);
            if (itemShapeWriter == null)
            {
                itemShapeWriter = new ItemShapeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(itemShapeWriter);
            }
            return itemShapeWriter;
        }

        public override void WriteContent(XmlWriter xmlWriter, ShapeSet shapeSet)
        {
            // With no element name, the shape children are written into whatever element the
            // caller currently has open.
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // BaseShape is written unconditionally and before AdditionalProperties.
            ValueWriter.PutEnumValue(xmlWriter, shapeSet.ShapeName, "BaseShape", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (shapeSet.Items != null)
            {
                // A null Items writes no AdditionalProperties, while an empty Items writes an
                // empty one.
                xmlWriter.WriteStartElement("t", "AdditionalProperties", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (PropertyPath propertyPath in shapeSet.Items)
                {
                    // Each branch compares exact types, so at most one matches per item. A path of
                    // any other type, including a subclass of these four, produces nothing and
                    // raises no error.
                    if (propertyPath.GetType() == typeof(UnindexedFieldPropertyPath))
                    {
                        this.unindexedFieldUriSerializer = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.unindexedFieldUriSerializer.WriteXml(xmlWriter, (UnindexedFieldPropertyPath)propertyPath);
                    }
                    if (propertyPath.GetType() == typeof(ExtendedPropertyPath))
                    {
                        this.extendedFieldUriSerializer = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.extendedFieldUriSerializer.WriteXml(xmlWriter, (ExtendedPropertyPath)propertyPath);
                    }
                    // A bare PropertyPath goes through PathWriter.WriteElement, unlike the
                    // serializer branches, which call WriteXml.
                    if (propertyPath.GetType() == typeof(PropertyPath))
                    {
                        this.pathWriter = PathWriter.GetOrCreate("Path", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.pathWriter.WriteElement(xmlWriter, propertyPath);
                    }
                    if (propertyPath.GetType() == typeof(DictionaryPropertyPath))
                    {
                        this.dictionaryFieldUriSerializer = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.dictionaryFieldUriSerializer.WriteXml(xmlWriter, (DictionaryPropertyPath)propertyPath);
                    }
                }
                xmlWriter.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
