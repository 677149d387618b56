/*
 * Writes a ReplyAllToItemData by optionally opening its own element and handing the whole content
 * to a shared BodyItemWriter, which takes the item as a FolderBase. GetOrCreate returns a
 * registered instance for the namespace and element-name pair, or builds and registers a new one.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class BodyItemDetailWriter : ElementWriter<ReplyAllToItemData>
    {
        BodyItemWriter bodyItemWriter;

        public BodyItemDetailWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // The null element name makes the body writer's output go directly inside this
            // writer's element, with no second wrapper.
            bodyItemWriter = BodyItemWriter.GetOrCreate(null, xmlNamespace);
        }

        #region Online member(s)

        public static BodyItemDetailWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            BodyItemDetailWriter writer = NamespacedObjectRegistry.FindObject<BodyItemDetailWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new BodyItemDetailWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, ReplyAllToItemData item)
        {
            // Opening and closing both test ElementName, so a null name emits only the delegated
            // content.
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            bodyItemWriter.WriteXml(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
