/*
 * Writes a TimePoint's Mailbox under a Mailbox element, optionally inside a wrapper named by
 * ElementName. GetCached shares instances per namespace and service name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// SenderSerializer XmlSerializable element.
	/// </summary>
	internal class SenderSerializer : ElementWriter<TimePoint> {
	    /// <summary>
	    /// Fetched in WriteXml rather than in the constructor, and only when a mailbox of the
	    /// matching type is written.
	    /// </summary>
	    private MailboxSerializer mailboxSerializer;

	    /// <summary>SenderSerializer Constructor.</summary>
	    public SenderSerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	    }

	    public static SenderSerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<SenderSerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new SenderSerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, TimePoint sender) {
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        // A null Mailbox writes nothing inside the wrapper, and so does one whose runtime type
	        // is not exactly MailboxAddress, subclasses included. Either way, an empty element is
	        // left when ElementName is set.
	        if (sender.Mailbox != null) {
	            if (sender.Mailbox.GetType() == typeof(MailboxAddress)) {
	                mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
	                mailboxSerializer.WriteXml(writer, sender.Mailbox);
	            }
	        }
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
