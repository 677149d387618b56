/*
 * Writes a FolderBase as XML: first the item content produced by a cached ItemWriter2, then, when
 * the item has a Folder, a NewBodyContent element written by a BodySerializer. The BodyItem*Writer
 * classes in this namespace use it with a null element name so its output goes inside their own
 * elements.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class BodyItemWriter : ElementWriter<FolderBase>
    {
        private ItemWriter2 itemWriter;
        /// <summary>
        /// Not set by the constructor; it is assigned only while writing an item that has a Folder,
        /// so it stays null until then.
        /// </summary>
        private BodySerializer bodySerializer;

        public BodyItemWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            itemWriter = ItemWriter2.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static BodyItemWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            BodyItemWriter writer = NamespacedObjectRegistry.FindObject<BodyItemWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new BodyItemWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, FolderBase item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            itemWriter.WriteXml(writer, item);
            // Without a Folder no NewBodyContent element is written; the item content above is
            // still written.
            if (item.Folder != null)
            {
                // Always fetched with the fixed name NewBodyContent in the Exchange types
                // namespace, independent of this writer's own namespace.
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
