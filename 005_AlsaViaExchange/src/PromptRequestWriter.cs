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
		BaseRequestWriter requestWriter;

		public PromptRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The base request fields are written inline because the element name is null.
			requestWriter = BaseRequestWriter.smethod_0(null, xmlNamespace);
		}

public static PromptRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    PromptRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<PromptRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new PromptRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetInboxRulesRequest getUmPromptTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.method_0(xmlWriter, getUmPromptTypeObject);
            // Mailbox is written as ConfigurationObject and RuleId as PromptName, in that order.
            AlsaVia.Exchange.ValueWriter.method_6(xmlWriter, getUmPromptTypeObject.Mailbox,
                                                "ConfigurationObject",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            AlsaVia.Exchange.ValueWriter.method_6(xmlWriter, getUmPromptTypeObject.RuleId,
                                                "PromptName",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
