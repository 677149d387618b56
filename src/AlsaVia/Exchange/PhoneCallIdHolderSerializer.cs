/*
 * Writes a response element holding the common response-message content and, when request.Profile
 * is set, a PhoneCallId child. PhoneCallIdSerializer turns that UserProfile into a single Id
 * string element, so the data runs from ProfileRequest to UserProfile to DisplayName. Both child
 * serializers come from GetOrCreate: the response-message one once in the constructor, and the
 * PhoneCallId one on each call that needs it.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.DisconnectPhoneCallResponseMessage">
	// 		<optional>
	//			<element name="m:PhoneCallId">
	//				<ref name="type.PhoneCallIdType"/>
	//			</element>
	//		</optional>                         
	// 	</define>
	//-----------------------------------------------------------------------------
	internal class PhoneCallIdHolderSerializer : ElementWriter<ProfileRequest>
	{
		private ResponseMessageSerializer2 responseMessageSerializer = null;
		/// <summary>
		/// Assigned only inside WriteXml, and only when Profile is non-null.
		/// </summary>
		private PhoneCallIdSerializer phoneCallIdSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public PhoneCallIdHolderSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static PhoneCallIdHolderSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			PhoneCallIdHolderSerializer genericClass = NamespacedObjectRegistry.FindObject<PhoneCallIdHolderSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new PhoneCallIdHolderSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, ProfileRequest request)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, request);
			// When Profile is null, the optional PhoneCallId element is left out and the response
			// holds only the common content.
			if (request.Profile != null)
				{
				phoneCallIdSerializer = PhoneCallIdSerializer.GetOrCreate("PhoneCallId", "http://schemas.microsoft.com/exchange/services/2006/messages");
				phoneCallIdSerializer.WriteXml(xmlWriter, request.Profile);
				}
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of PhoneCallIdHolderSerializer
} // End of namespace
