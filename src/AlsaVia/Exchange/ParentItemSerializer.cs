/*
 * Writes a DeletedOccurrence by handing it whole to a MeetingProposalWriter, optionally inside a
 * wrapper element named by ElementName. GetCached shares instances per namespace and service name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// ParentItemSerializer XmlSerializable element.
	/// </summary>
	internal class ParentItemSerializer : ElementWriter<DeletedOccurrence> {
	    private MeetingProposalWriter meetingProposalWriter;

	    /// <summary>ParentItemSerializer Constructor.</summary>
	    public ParentItemSerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	        // Created once per serializer instance, with a null name under the same namespace, and
	        // reused by every WriteXml call.
	        meetingProposalWriter = MeetingProposalWriter.Create(null, namespaceUri);
	    }

	    public static ParentItemSerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<ParentItemSerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new ParentItemSerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, DeletedOccurrence occurrence) {
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        // All of the content comes from the inner writer; this class adds only the optional
	        // wrapper around it.
	        meetingProposalWriter.WriteXml(writer, occurrence);
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
