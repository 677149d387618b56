/*
 * Writes a phone-call state element from a ConnectionState: two enum children, one text child and
 * one optional integer child, all in the types namespace. It holds no fields of its own.
 * PhoneCallInfoSerializer reaches it under the name PhoneCallInformation in the messages
 * namespace.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="type.MultistateUmPhoneCallInformation">
	// 		<element name="t:PhoneCallState">
	//			<ref name="type.PhoneCallState"/>
	//		</element>                                        
	// 		<element name="t:ConnectionFailureCause">
	//			<ref name="type.ConnectionFailureCause"/>
	//		</element>                                        
	// 		<element name="t:SIPResponseText">
	//			<ref name="type.string"/>
	//		</element>                                        
	// 		<optional>
	//			<element name="t:SIPResponseCode">
	//				<ref name="type.int"/>
	//			</element>
	//		</optional>                         
	// 	</define>
	//-----------------------------------------------------------------------------
	internal class PhoneCallStateSerializer : ElementWriter<ConnectionState>
	{
		//- CONSTRUCTORS ---------------------------------------------------------------
		public PhoneCallStateSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static PhoneCallStateSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// With a null element name, the key is the namespace followed by a slash, and such an
			// instance writes its children bare into the caller's element.
			PhoneCallStateSerializer genericClass = NamespacedObjectRegistry.FindObject<PhoneCallStateSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new PhoneCallStateSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, ConnectionState connectionState)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			// PhoneCallState, ConnectionFailureCause and SIPResponseText are written on every
			// call, in that order, whatever their values.
			ValueWriter.WriteEnum(xmlWriter, connectionState.CallState, "PhoneCallState", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);;
			ValueWriter.WriteEnum(xmlWriter, connectionState.FailureCause, "ConnectionFailureCause", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);;
			ValueWriter.WriteString(xmlWriter, connectionState.Message, "SIPResponseText", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);;
			// IsRecoverable decides whether SIPResponseCode appears, and Code supplies its value.
			// For example, IsRecoverable true with Code 200 gives a SIPResponseCode of 200, while
			// false omits the element whatever Code holds.
			if (connectionState.IsRecoverable)
				ValueWriter.WriteInt32(xmlWriter, connectionState.Code, "SIPResponseCode", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of PhoneCallStateSerializer
} // End of namespace
