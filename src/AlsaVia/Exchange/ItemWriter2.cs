/*
 * Writes an ItemBase2 by passing it to an ObjectNameItemWriter's WriteObjectName, optionally
 * inside its own element. BodyItemWriter uses a null-named instance for the item part before any
 * body content.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class ItemWriter2 : ElementWriter<ItemBase2>
    {
        ObjectNameItemWriter objectNameWriter;

        public ItemWriter2(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Obtained with Create and a null element name, so the object-name output is not
            // wrapped again.
            objectNameWriter = ObjectNameItemWriter.Create(null, xmlNamespace);
        }

        #region Online member(s)

        public static ItemWriter2 GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemWriter2 writer = NamespacedObjectRegistry.FindObject<ItemWriter2>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ItemWriter2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, ItemBase2 item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The writer's only content; the optional wrapper is added around it.
            objectNameWriter.WriteObjectName(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
