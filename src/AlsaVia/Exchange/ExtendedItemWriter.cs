/*
 * Writes an ExtendedItemData through an ObjectNameItemWriter's WriteObjectName, optionally inside
 * its own element. ExtendedBodyItemWriter uses it with a null element name before adding body
 * content.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class ExtendedItemWriter : ElementWriter<ExtendedItemData>
    {
        ObjectNameItemWriter objectNameWriter;

        public ExtendedItemWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Obtained through Create with a null element name, so no second element wraps the
            // object-name output.
            objectNameWriter = ObjectNameItemWriter.Create(null, xmlNamespace);
        }

        #region Online member(s)

        public static ExtendedItemWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ExtendedItemWriter writer = NamespacedObjectRegistry.FindObject<ExtendedItemWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ExtendedItemWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, ExtendedItemData item)
        {
            // The start tag is written only for a named writer, and the end tag is guarded by the
            // same test.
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
