/*
 * Writes a subscription response: the common response-message content, then up to three optional
 * sections. Expressions become a Notifications wrapper with one Notification child each.
 * Identifiers become an ErrorSubscriptionIds wrapper with one SubscriptionId string each.
 * ConnectionState is written as ConnectionStatus only when IsComplete is true. The two wrappers
 * are opened and closed directly on the XmlWriter with the m prefix, while their children use the
 * types namespace.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.SubscribeResponseMessage">
	// 		<element name="m:Notifications" ns="m" minOccurs="0">
	//			<zeroOrMore>                                                                
	//				<Element name="t:Notification">
	//					<ref name="type.NotificationEvent"/>
	//				</element>                                                    
	//			</zeroOrMore>
	//		</element>                                        
	//		<optional>
	// 			<element name="m:ErrorSubscriptionIds" ns="m">
	//				<oneOrMore>                                                   
	//					<element name="t:SubscriptionId"> 
	//						<ref name="type.string"/>
	//					</element>                                    
	//				</oneOrMore>
	//			</element> 
	//		</optional>                                        
	//		<optional>                                        
	//			<element name="m:ConnectionStatus" ns="m">
	//				<ref name="type.ConnectionStatus"/>
	//			</element> 
	//		</optional>
	// 	</define>
	//-----------------------------------------------------------------------------
	internal class NotificationEventsSerializer : ElementWriter<ResultSetResponse>
	{
		private ResponseMessageSerializer2 responseMessageSerializer = null;
		/// <summary>
		/// Reassigned from GetOrCreate for every expression in the loop rather than fetched once.
		/// </summary>
		private NotificationWriter notificationWriter = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public NotificationEventsSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static NotificationEventsSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			NotificationEventsSerializer genericClass = NamespacedObjectRegistry.FindObject<NotificationEventsSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new NotificationEventsSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, ResultSetResponse response)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, response);
			// A non-null but empty Expressions collection still writes an empty Notifications
			// element; only null leaves it out.
			if (response.Expressions != null)
				{
				// The prefix m is passed explicitly here, instead of being looked up through
				// XmlNamespaceRegistry as the outer element's prefix is.
				xmlWriter.WriteStartElement("m", "Notifications", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (ExpressionNode expression in response.Expressions)
					{
					notificationWriter = NotificationWriter.GetOrCreate("Notification", "http://schemas.microsoft.com/exchange/services/2006/types");
					notificationWriter.WriteXml(xmlWriter, expression);
					}
				// Closes Notifications. This must happen before ErrorSubscriptionIds is opened so
				// that the two sections are siblings rather than nested.
				xmlWriter.WriteEndElement();
				}
			if (response.Identifiers != null)
				{
				xmlWriter.WriteStartElement("m", "ErrorSubscriptionIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
				// Likewise, an empty Identifiers collection yields an empty ErrorSubscriptionIds
				// element, while null skips it. Identifiers are written in enumeration order.
				foreach (string identifier in response.Identifiers)
					ValueWriter.WriteString(xmlWriter, identifier, "SubscriptionId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				xmlWriter.WriteEndElement();
				}
			// IsComplete only decides whether the element appears; the value written is
			// ConnectionState, through the enum writer.
			if (response.IsComplete)
				ValueWriter.WriteEnum(xmlWriter, response.ConnectionState, "ConnectionStatus", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of NotificationEventsSerializer
} // End of namespace
