/*
 * Writes a DelegateUserId as an element of string children in the types namespace, followed by an
 * optional DistinguishedUser enum and a final ExternalUserIdentity string. The string children are
 * passed to ValueWriter without any check here. Only DistinguishedUser is gated, by
 * IsDistinguishedSet. Children come out in the order of the calls.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class DelegateUserIdSerializer : ElementWriter<DelegateUserId> 
	{
		public DelegateUserIdSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
		}

		public static DelegateUserIdSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			// Returns the instance registered under the namespace-slash-name key if there is one;
			// otherwise it builds a new one and registers it.
			DelegateUserIdSerializer serializer = NamespacedObjectRegistry.FindObject<DelegateUserIdSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new DelegateUserIdSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, DelegateUserId userId) 
		{
			// With a null ElementName the children are written straight into the caller's open
			// element.
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			//SID
			ValueWriter.WriteString(writer, userId.DisplayName, "SID", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			//PrimarySmtpAddress
			ValueWriter.WriteString(writer, userId.PrimarySmtpAddress, "PrimarySmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			//DisplayName
			ValueWriter.WriteString(writer, userId.SidValue, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			//DistinguishedUser
			if (userId.IsDistinguishedSet) 
			{
				// Written only when IsDistinguishedSet is true, so an unset value leaves no
				// DistinguishedUser element at all.
				ValueWriter.WriteEnum(writer, userId.DistinguishedUser, "DistinguishedUser", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			//ExternalUserIdentity
			ValueWriter.WriteString(writer, userId.SecurityIdentifier, "ExternalUserIdentity", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
