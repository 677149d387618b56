/*
 * Serializes an UploadItemRequest as a set-prompt request. It writes the base request fields, then
 * two string values and a byte content value, all in the messages namespace. The writer has one
 * field, set in its constructor, and GetOrCreate caches it per namespace and element name. A null
 * ElementName writes the children without a wrapping element.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	///  SetUmPromptType
	/// </summary>
	internal class UploadPromptRequestWriter : ElementWriter<UploadItemRequest> 
	{
		/// <summary>
		/// Writes a set-prompt request from an UploadItemRequest.
		/// </summary>
		ExchangeElement2 requestWriter;

		public UploadPromptRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The base request fields are written inline because the element name is null.
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

/// <summary>
/// A registered writer is returned as is. A new one is built and registered only when the lookup
/// for namespace + "/" + elementName finds nothing.
/// </summary>
public static UploadPromptRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    UploadPromptRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<UploadPromptRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new UploadPromptRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, UploadItemRequest setUmPromptTypeObject) {
            // The wrapper's prefix is looked up for XmlNamespace, and its end tag is written by
            // the matching check at the bottom.
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, setUmPromptTypeObject);
            // FolderId becomes ConfigurationObject and ItemData becomes PromptName.
            ValueWriter.WriteNullableString(xmlWriter, setUmPromptTypeObject.FolderId,
                                                "ConfigurationObject",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            ValueWriter.WriteNullableString(xmlWriter, setUmPromptTypeObject.ItemData,
                                                "PromptName",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // Content is written as AudioData through WriteBytes, unlike the string fields above.
            ValueWriter.WriteBytes(xmlWriter, setUmPromptTypeObject.Content,
                                                "AudioData",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // Closes the wrapper last, after AudioData, so all three values stay inside it.
            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
