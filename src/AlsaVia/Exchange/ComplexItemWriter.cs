/*
 * Writes a ResponseBase2 by passing it to an ObjectNameItemWriter's WriteObjectName, optionally
 * inside this writer's own element. GetOrCreate caches the writer per namespace and element name.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class ComplexItemWriter : ElementWriter<ResponseBase2>
    {
        ObjectNameItemWriter objectNameWriter;

        public ComplexItemWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Obtained through Create rather than GetOrCreate, with a null element name so the
            // object-name content has no wrapper of its own.
            objectNameWriter = ObjectNameItemWriter.Create(null, xmlNamespace);
        }

        #region Online member(s)

        public static ComplexItemWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ComplexItemWriter writer = NamespacedObjectRegistry.FindObject<ComplexItemWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ComplexItemWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        /// <summary>
        /// The wrapper is opened and closed only when ElementName is not null, which keeps the
        /// start and end tags balanced.
        /// </summary>
        public override void WriteXml(XmlWriter writer, ResponseBase2 item)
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
