/*
 * Writes a PostReplyItemData: first the content from a shared ExtendedItemWriter, then, when the
 * item has a Folder, a NewBodyContent element from a BodySerializer, all optionally inside this
 * writer's own element. Writers are cached per namespace and element name through GetOrCreate.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class ExtendedBodyItemWriter : ElementWriter<PostReplyItemData>
    {
        private ExtendedItemWriter extendedItemWriter;
        /// <summary>
        /// Assigned only during a write whose item has a Folder, so it stays null until such an
        /// item is written.
        /// </summary>
        private BodySerializer bodySerializer;

        public ExtendedBodyItemWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            extendedItemWriter = ExtendedItemWriter.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static ExtendedBodyItemWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ExtendedBodyItemWriter writer = NamespacedObjectRegistry.FindObject<ExtendedBodyItemWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ExtendedBodyItemWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, PostReplyItemData item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            extendedItemWriter.WriteXml(writer, item);
            // A missing Folder omits NewBodyContent and leaves only the extended item content.
            if (item.Folder != null)
            {
                // Fixed name and Exchange types namespace, whatever namespace this writer was
                // created with.
                bodySerializer = BodySerializer.GetCached("NewBodyContent", "http://schemas.microsoft.com/exchange/services/2006/types");
                bodySerializer.WriteXml(writer, item.Folder);
            }
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
