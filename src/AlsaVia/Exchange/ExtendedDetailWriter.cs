/*
 * Writes a ContactItemData by passing it to an ObjectNameItemWriter's WriteObjectName, optionally
 * wrapped in this writer's element. GetOrCreate returns a registered instance for the namespace
 * and element name, or creates and registers one.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class ExtendedDetailWriter : ElementWriter<ContactItemData>
    {
        ObjectNameItemWriter objectNameWriter;

        public ExtendedDetailWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Created with a null element name so the object-name content is written inline.
            objectNameWriter = ObjectNameItemWriter.Create(null, xmlNamespace);
        }

        #region Online member(s)

        public static ExtendedDetailWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ExtendedDetailWriter writer = NamespacedObjectRegistry.FindObject<ExtendedDetailWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ExtendedDetailWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, ContactItemData item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // With a null ElementName this call produces the writer's entire output.
            objectNameWriter.WriteObjectName(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
