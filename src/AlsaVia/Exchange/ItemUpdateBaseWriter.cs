/*
 * Writes a GroupingBase by handing all of its content to a nameless FieldOrderElement and adding
 * only an optional wrapper element around it. The writer is shared through
 * NamespacedObjectRegistry, keyed by namespace + "/" + element name.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ItemUpdateBaseWriter : ElementWriter<GroupingBase>
    {
        /// <summary>
        /// This is obtained once in the constructor with a null name, so its field-order output
        /// goes inline inside this writer's element.
        /// </summary>
        private FieldOrderElement folderBaseWriter2;
        public ItemUpdateBaseWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            this.folderBaseWriter2 = FieldOrderElement.GetOrCreate(null, xmlNamespace);
        }

        public static ItemUpdateBaseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemUpdateBaseWriter itemUpdateBaseWriter = NamespacedObjectRegistry.FindObject<ItemUpdateBaseWriter>(xmlNamespace + "/" + elementName);
            if (itemUpdateBaseWriter == null)
            {
                itemUpdateBaseWriter = new ItemUpdateBaseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(itemUpdateBaseWriter);
            }
            return itemUpdateBaseWriter;
        }

        public override void WriteContent(XmlWriter xmlWriter, GroupingBase itemChangeDescriptionXmlRequest)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The entire payload comes from WriteFieldOrder; this method contributes only the
            // wrapper.
            this.folderBaseWriter2.WriteFieldOrder(xmlWriter, itemChangeDescriptionXmlRequest);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
