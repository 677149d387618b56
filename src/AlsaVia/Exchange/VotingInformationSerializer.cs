/*
 * Writes a ResponseOptionSet. Its Options become a UserOptions list with one VotingOptionData
 * element per option, each written by VotingOptionSerializer. Default then follows as
 * VotingResponse. GetCached supplies shared instances.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// VotingInformationSerializer XmlSerializable element.
	/// </summary>
	internal class VotingInformationSerializer : ElementWriter<ResponseOptionSet> {
	    private VotingOptionSerializer votingOptionSerializer;

	    /// <summary>VotingInformationSerializer Constructor.</summary>
	    public VotingInformationSerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	    }

	    public static VotingInformationSerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<VotingInformationSerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new VotingInformationSerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, ResponseOptionSet votingInformation) {
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        // A null Options omits UserOptions entirely. An empty but non-null collection still
	        // writes an empty UserOptions element.
	        if (votingInformation.Options != null) {
	            // The prefix t is given directly here, whereas the wrapper element asks
	            // XmlNamespaceRegistry for its prefix.
	            writer.WriteStartElement("t", "UserOptions", "http://schemas.microsoft.com/exchange/services/2006/types");
	            foreach (ResponseOption option in votingInformation.Options) {
	                // The cached serializer is looked up once per option. With two options, this
	                // writes two VotingOptionData children in collection order.
	                votingOptionSerializer = VotingOptionSerializer.GetCached("VotingOptionData", "http://schemas.microsoft.com/exchange/services/2006/types");
	                votingOptionSerializer.WriteXml(writer, option);
	            }
	            writer.WriteEndElement();
	        }
	        // Default is written after the list, whether or not Options is null.
	        ValueWriter.WriteNullableString(writer, votingInformation.Default, "VotingResponse", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
