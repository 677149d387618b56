/*
 * Turns a GetGroupMembersRequest into an XML request element. The base request fields come first,
 * then GroupAddress under ConfigurationObject, then an optional PromptNames list of String
 * elements. The writer is cached by namespace and element name through GetOrCreate. WriteXml
 * writes a bare fragment without a wrapper when ElementName is null.
 */
using System;
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	///  DeleteUmPromptType
	/// </summary>
	internal class PromptNamesRequestWriter : ElementWriter<GetGroupMembersRequest> 
	{
		/// <summary>
		/// Writes a delete-prompt request from a GetGroupMembersRequest.
		/// </summary>
		ExchangeElement2 requestWriter;

		public PromptNamesRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The base request fields are written inline because the element name is null.
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

/// <summary>
/// Repeated calls with the same name and namespace return the registered instance rather than
/// building another one.
/// </summary>
public static PromptNamesRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    PromptNamesRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<PromptNamesRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new PromptNamesRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetGroupMembersRequest deleteUmPromptTypeObject) {
            // Opening and closing the wrapper are both keyed on ElementName, so a null name yields
            // only child elements inside the caller's own element.
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, deleteUmPromptTypeObject);
            // GroupAddress is written as ConfigurationObject.
            ValueWriter.WriteNullableString(xmlWriter, deleteUmPromptTypeObject.GroupAddress,
                                                "ConfigurationObject",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // Each Members string becomes a String element inside PromptNames, and a null list
            // leaves out PromptNames.
            if (null != deleteUmPromptTypeObject.Members) {
                // The list element uses the fixed "m" prefix in the messages namespace, while its
                // String children go to the types namespace. An empty Members list still writes an
                // empty PromptNames element.
                xmlWriter.WriteStartElement("m", "PromptNames",
                                            "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (string array in deleteUmPromptTypeObject.Members) {
                    ValueWriter.WriteNullableString(xmlWriter, array,
                                                        "String",
                                                        "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                xmlWriter.WriteEndElement();
            }

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
