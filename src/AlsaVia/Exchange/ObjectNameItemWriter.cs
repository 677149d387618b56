/*
 * Writes an OccurrenceBase as the reference-item content from a nameless ReferenceItemWriter,
 * followed by an ObjectName string element. It is optionally wrapped in this writer's own element
 * when ElementName is non-null.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace AlsaVia.Exchange
{
    class ObjectNameItemWriter : ElementSerializerBase
    {
        ReferenceItemWriter referenceItemWriter = null;

        public ObjectNameItemWriter(string elementName, string elementNamespace)
            : base(elementName, elementNamespace)
        {
            referenceItemWriter = ReferenceItemWriter.Create(null, elementNamespace);
        }

        public static ObjectNameItemWriter Create(string elementName, string elementNamespace)
        {
            ObjectNameItemWriter result = NamespacedObjectRegistry.FindObject<ObjectNameItemWriter>(elementNamespace + "/" + elementName);
            if (result == null)
            {
                result = new ObjectNameItemWriter(elementName, elementNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        public void WriteObjectName(XmlWriter writer, OccurrenceBase occurrence)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            referenceItemWriter.WriteReferenceItem(writer, occurrence);
            // Unlike every other value write in these writers, this one passes
            // WriteOptions.NameOnly instead of Default2. The string is not null-checked first.
            ValueWriter.WriteNullableString(writer, occurrence.OccurrenceId, "ObjectName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
