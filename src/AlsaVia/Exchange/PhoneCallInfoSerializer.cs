/*
 * Writes a phone-call information response: the common response-message content, then a
 * PhoneCallInformation child when response.State is set. PhoneCallStateSerializer builds that
 * child from the ConnectionState object, covering the call state, the failure cause, the response
 * text and an optional code. The outer element is written only when ElementName is non-null.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.GetPhoneCallInformationResponseMessage">
	// 		<optional>
	//			<element name="m:PhoneCallInformation" ns="m">
	//				<ref name="type.MultistateUmPhoneCallInformation"/>
	//			</element>
	//		</optional>                         
	// 	</define>
	//-----------------------------------------------------------------------------
	internal class PhoneCallInfoSerializer : ElementWriter<ConnectionStateResponse>
	{
		private ResponseMessageSerializer2 responseMessageSerializer = null;
		/// <summary>
		/// Fetched per call inside the State check, so it remains null until a response with a
		/// State has been written.
		/// </summary>
		private PhoneCallStateSerializer phoneCallStateSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public PhoneCallInfoSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static PhoneCallInfoSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			PhoneCallInfoSerializer genericClass = NamespacedObjectRegistry.FindObject<PhoneCallInfoSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new PhoneCallInfoSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, ConnectionStateResponse response)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			// The common content is written first, so the optional PhoneCallInformation child
			// always follows it.
			responseMessageSerializer.WriteContent(xmlWriter, response);
			if (response.State != null)
				{
				// The child name and the messages namespace are constant, so every call looks up
				// the same registry key.
				phoneCallStateSerializer = PhoneCallStateSerializer.GetOrCreate("PhoneCallInformation", "http://schemas.microsoft.com/exchange/services/2006/messages");
				phoneCallStateSerializer.WriteXml(xmlWriter, response.State);
				}
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of PhoneCallInfoSerializer
} // End of namespace
