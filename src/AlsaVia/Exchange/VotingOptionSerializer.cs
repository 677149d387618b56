/*
 * Writes one ResponseOption: Label as DisplayName and, when IsEnabled is true, Prompt as
 * SendPrompt. VotingInformationSerializer fetches it with the element name VotingOptionData, so
 * each option gets its own wrapper.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// VotingOptionSerializer XmlSerializable element.
	/// </summary>
	internal class VotingOptionSerializer : ElementWriter<ResponseOption> {

	    /// <summary>VotingOptionSerializer Constructor.</summary>
	    public VotingOptionSerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	    }

	    /// <summary>
	    /// Returns one instance per namespace and service-name pair, found or created and
	    /// registered through NamespacedObjectRegistry.
	    /// </summary>
	    public static VotingOptionSerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<VotingOptionSerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new VotingOptionSerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, ResponseOption option) {
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        ValueWriter.WriteNullableString(writer, option.Label, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        // SendPrompt is left out entirely when IsEnabled is false, while DisplayName above is
	        // always written.
	        if (option.IsEnabled) {
	            // WriteEnum differs from the string writer used for DisplayName, so Prompt is
	            // written by a different value path.
	            ValueWriter.WriteEnum(writer, option.Prompt, "SendPrompt", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        }
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
