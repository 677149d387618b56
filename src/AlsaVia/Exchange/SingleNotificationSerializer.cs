/*
 * Writes a streaming-events response: the common response-message content, then a single
 * Notification child built from request.Expression when one is present. This class requests the
 * Notification writer in the messages namespace, whereas NotificationEventsSerializer requests the
 * same name in the types namespace. The two lookups therefore use different registry keys.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.GetStreamingEventsResponseMessage">
	// 		<element name="m:Notification">
	//			<ref name="type.Notification"/>
	//		</element>                                        
	// 	</define>
	//-----------------------------------------------------------------------------
	internal class SingleNotificationSerializer : ElementWriter<FilterRequest>
	{
		private ResponseMessageSerializer2 responseMessageSerializer = null;
		/// <summary>
		/// Fetched on each WriteXml call that has an Expression; otherwise it stays null.
		/// </summary>
		private NotificationWriter notificationWriter = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public SingleNotificationSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static SingleNotificationSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			SingleNotificationSerializer genericClass = NamespacedObjectRegistry.FindObject<SingleNotificationSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new SingleNotificationSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, FilterRequest request)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			// The common content is written first, so any Notification follows it inside the outer
			// element.
			responseMessageSerializer.WriteContent(xmlWriter, request);
			// A null Expression leaves the response with only the common content and no
			// Notification element.
			if (request.Expression != null)
				{
				notificationWriter = NotificationWriter.GetOrCreate("Notification", "http://schemas.microsoft.com/exchange/services/2006/messages");
				notificationWriter.WriteXml(xmlWriter, request.Expression);
				}
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of SingleNotificationSerializer
} // End of namespace
