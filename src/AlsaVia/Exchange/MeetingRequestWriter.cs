/*
 * Writes an OccurrenceItem by handing all content to a nameless ObjectNameItemWriter created once
 * in the constructor. It wraps that content in its own element only when ElementName is non-null.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;

namespace AlsaVia.Exchange
{
    class MeetingRequestWriter : ElementWriter<OccurrenceItem>
    {
        ObjectNameItemWriter objectNameItemWriter = null;

        public MeetingRequestWriter(string elementName, string elementNamespace)
            : base(elementName, elementNamespace)
        {
            objectNameItemWriter = ObjectNameItemWriter.Create(null, elementNamespace);
        }

        public static MeetingRequestWriter Create(string elementName, string elementNamespace)
        {
            MeetingRequestWriter result = NamespacedObjectRegistry.FindObject<MeetingRequestWriter>(elementNamespace + "/" + elementName);
            if (result == null)
            {
                result = new MeetingRequestWriter(elementName, elementNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        public override void WriteXml(XmlWriter writer, OccurrenceItem occurrence)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The OccurrenceItem is passed where WriteObjectName expects an OccurrenceBase. Apart
            // from the optional wrapper, every element comes from that call.
            objectNameItemWriter.WriteObjectName(writer, occurrence);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
