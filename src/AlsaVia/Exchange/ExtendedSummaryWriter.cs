/*
 * Writes a RemoveItemData by passing it to an ObjectNameItemWriter's WriteObjectName, optionally
 * wrapped in this writer's element. GetOrCreate caches the writer per namespace and element name.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class ExtendedSummaryWriter : ElementWriter<RemoveItemData>
    {
        ObjectNameItemWriter objectNameWriter;

        public ExtendedSummaryWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // The object-name writer is resolved at construction, with a null element name so its
            // output is inlined.
            objectNameWriter = ObjectNameItemWriter.Create(null, xmlNamespace);
        }

        #region Online member(s)

        public static ExtendedSummaryWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // A hit returns the stored instance; only a miss constructs and registers a new
            // writer.
            ExtendedSummaryWriter writer = NamespacedObjectRegistry.FindObject<ExtendedSummaryWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ExtendedSummaryWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, RemoveItemData item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            objectNameWriter.WriteObjectName(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
