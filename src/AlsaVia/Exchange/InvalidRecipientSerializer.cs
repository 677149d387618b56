/*
 * Writes an InvalidRecipient2 as an element with three children in the types namespace, in this
 * order: SmtpAddress from Address, ResponseCode as an enum, and MessageText from Message. None of
 * the three is gated by a null or flag check here, so ValueWriter decides how a missing value is
 * handled.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class InvalidRecipientSerializer : ElementWriter<InvalidRecipient2> 
	{
		public InvalidRecipientSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
		}

		public static InvalidRecipientSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			// Returns the cached instance for this namespace and name, creating and registering
			// one on first use.
			InvalidRecipientSerializer serializer = NamespacedObjectRegistry.FindObject<InvalidRecipientSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new InvalidRecipientSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, InvalidRecipient2 recipient) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			//SmtpAddress
			ValueWriter.WriteString(writer, recipient.Address, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			//ResponseCode
			ValueWriter.WriteEnum(writer, recipient.ResponseCode, "ResponseCode", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			//MessageText
			ValueWriter.WriteString(writer, recipient.Message, "MessageText", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
