/*
 * Writes a ReminderSettings value as child elements in the shared types namespace, optionally
 * inside a wrapper element named by ElementName. GetCached supplies instances and reuses one
 * serializer per namespace and service name through NamespacedObjectRegistry. WriteXml writes each
 * flagged field only when its flag is true, and always writes Text.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// ApprovalDecisionSerializer XmlSerializable element.
	/// </summary>
	internal class ApprovalDecisionSerializer : ElementWriter<ReminderSettings> {

	    /// <summary>ApprovalDecisionSerializer Constructor.</summary>
	    public ApprovalDecisionSerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	    }

	    /// <summary>
	    /// The lookup key is namespaceUri + "/" + serviceName. For example, "urn:x" and "Item" give
	    /// "urn:x/Item", and a null serviceName gives "urn:x/". On a miss it builds a new
	    /// serializer and registers it before returning it.
	    /// </summary>
	    public static ApprovalDecisionSerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<ApprovalDecisionSerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new ApprovalDecisionSerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, ReminderSettings decision) {
	        // This start and the end below test the same ElementName, so they always pair. When
	        // ElementName is null there is no wrapper, and the children go straight into whatever
	        // element the caller has open.
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        // IsEnabled is written as IsUndecidedApprovalRequest only when IsSet is true.
	        if (decision.IsSet) {
	            ValueWriter.WriteBoolean(writer, decision.IsEnabled, "IsUndecidedApprovalRequest", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        }
	        // MinutesBefore is written as ApprovalDecision only when IsVisible is true,
	        // independently of IsSet.
	        if (decision.IsVisible) {
	            ValueWriter.WriteInt(writer, decision.MinutesBefore, "ApprovalDecision", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        }
	        // Written without a flag; what happens when Text is null depends on WriteNullableString and
	        // WriteOptions.Default2.
	        ValueWriter.WriteNullableString(writer, decision.Text, "ApprovalDecisionMaker", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        // Time is written as ApprovalDecisionTime only when HasTime is true, and always after
	        // ApprovalDecisionMaker.
	        if (decision.HasTime) {
	            ValueWriter.WriteDateTime(writer, decision.Time, "ApprovalDecisionTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        }
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
