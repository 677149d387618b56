/*
 * Serializes a GetMailboxSettingsRequest as an unsubscribe request, writing the base request
 * fields and then the Mailbox string as a single value element. A shared instance comes from
 * GetOrCreate, and a null ElementName writes only the children.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes an unsubscribe request from a GetMailboxSettingsRequest.
	/// </summary>
	internal class UnsubscribeRequestWriter : ElementWriter<GetMailboxSettingsRequest> 
	{
		ExchangeElement2 requestWriter;

		public UnsubscribeRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The base request fields are written inline because the element name is null.
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

/// <summary>
/// Finds the writer under namespace + "/" + elementName or creates and registers one, so later
/// calls with the same pair share it.
/// </summary>
public static UnsubscribeRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    UnsubscribeRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<UnsubscribeRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new UnsubscribeRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetMailboxSettingsRequest disconnectRequestTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            // Base request fields come before SubscriptionId, which fixes the child order in the
            // output.
            requestWriter.WriteElement(xmlWriter, disconnectRequestTypeObject);
            // Mailbox is written as SubscriptionId.
            ValueWriter.WriteNullableString(xmlWriter, disconnectRequestTypeObject.Mailbox,
                                                "SubscriptionId",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // Mirrors the check at the top so that the end tag is written only when a start tag
            // was.
            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
