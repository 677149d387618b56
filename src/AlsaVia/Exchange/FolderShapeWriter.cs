/*
 * Writes a ShapeCollection as a BaseShape enum followed by an optional AdditionalProperties list,
 * both inside an optional wrapper element. Each PropertyPath in Items is dispatched on its exact
 * runtime type, either to a field URI serializer or, for a plain PropertyPath, to PathWriter. One
 * list can therefore mix path kinds and keep their order. The writer is shared through
 * NamespacedObjectRegistry, and its serializer fields are fetched again for every item.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class FolderShapeWriter : ElementWriter<ShapeCollection>
    {
        /// <summary>
        /// These are scratch references to the helper most recently used for each path kind. Each
        /// one is reassigned inside the loop just before it is used, so nothing depends on earlier
        /// calls.
        /// </summary>
        private UnindexedFieldUriSerializer unindexedFieldUriSerializer;
        private ExtendedFieldUriSerializer extendedFieldUriSerializer;
        private DictionaryFieldUriSerializer dictionaryFieldUriSerializer;
        private PathWriter pathWriter;
        public FolderShapeWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Finds the shared writer by namespace + "/" + elementName, and creates and registers one
        /// only when the lookup returns null.
        /// </summary>
        public static FolderShapeWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            FolderShapeWriter folderShapeWriter = NamespacedObjectRegistry.FindObject<FolderShapeWriter>(xmlNamespace + "/" + elementName);
            if (folderShapeWriter == null)
            {
                folderShapeWriter = new FolderShapeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(folderShapeWriter);
            }
            return folderShapeWriter;
        }

        public override void WriteContent(XmlWriter xmlWriter, ShapeCollection shapeCollection)
        {
            // With a null ElementName the BaseShape and AdditionalProperties elements go directly
            // into the caller's current element.
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.PutEnumValue(xmlWriter, shapeCollection.ShapeName, "BaseShape", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (shapeCollection.Items != null)
            {
                // If Items is null, AdditionalProperties is omitted entirely; if Items is an empty
                // list, an empty AdditionalProperties element is still written.
                xmlWriter.WriteStartElement("t", "AdditionalProperties", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (PropertyPath propertyPath in shapeCollection.Items)
                {
                    // The four tests are independent ifs on exact type, so an item matches at most
                    // one of them. An item whose type is a subclass, or any other PropertyPath
                    // derivative, falls through every test and is dropped silently.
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
                    if (propertyPath.GetType() == typeof(DictionaryPropertyPath))
                    {
                        this.dictionaryFieldUriSerializer = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.dictionaryFieldUriSerializer.WriteXml(xmlWriter, (DictionaryPropertyPath)propertyPath);
                    }
                    // Only an item whose runtime type is exactly PropertyPath reaches PathWriter.
                    // That helper is called through WriteElement, not WriteXml.
                    if (propertyPath.GetType() == typeof(PropertyPath))
                    {
                        this.pathWriter = PathWriter.GetOrCreate("Path", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.pathWriter.WriteElement(xmlWriter, propertyPath);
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
