/*
 * Serializes a GetInboxRulesRequest as a get-prompt request. After the base request fields it
 * writes two string values in the messages namespace, and nothing else. GetOrCreate keeps one
 * shared instance per namespace and element name, and the writer's only field is set in its
 * constructor.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	///  GetUmPromptType
	/// </summary>
	internal class PromptRequestWriter : ElementWriter<GetInboxRulesRequest> 
	{
		/// <summary>
		/// Writes a get-prompt request from a GetInboxRulesRequest.
		/// </summary>
		ExchangeElement2 requestWriter;

		public PromptRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The base request fields are written inline because the element name is null.
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

/// <summary>
/// A first call constructs and registers the writer. Later calls with the same arguments find it by
/// the key namespace + "/" + elementName.
/// </summary>
public static PromptRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    PromptRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<PromptRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new PromptRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetInboxRulesRequest getUmPromptTypeObject) {
            // A null ElementName skips both this start tag and the closing end tag below, leaving
            // the children in the caller's element.
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, getUmPromptTypeObject);
            // Mailbox is written as ConfigurationObject and RuleId as PromptName, in that order.
            ValueWriter.WriteNullableString(xmlWriter, getUmPromptTypeObject.Mailbox,
                                                "ConfigurationObject",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // PromptName follows ConfigurationObject, so swapping these two calls would change the
            // element order in the output.
            ValueWriter.WriteNullableString(xmlWriter, getUmPromptTypeObject.RuleId,
                                                "PromptName",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
