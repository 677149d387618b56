/*
 * Writes a subscription response: the common response-message content, then two string children,
 * SubscriptionId from request.Key and Watermark from request.Value. Both strings are written
 * unconditionally into the messages namespace with Default2 options, in that fixed order. The
 * response-message serializer is fetched once per instance in the constructor and reused by every
 * call.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.UnsubscribeResponseMessage">
	// 		<element name="m:SubscriptionId">
	//			<ref name="type.string"/>
	//		</element>                                        
	// 		<element name="m:Watermark" ns="m">
	//			<ref name="type.string"/>
	//		</element>                                        
	// 	</define>
	//-----------------------------------------------------------------------------
	internal class SubscriptionSerializer : ElementWriter<KeyValueRequest>
	{
		private ResponseMessageSerializer2 responseMessageSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public SubscriptionSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Uses this instance's namespace, so a SubscriptionSerializer created for another
			// namespace looks up a different response-message key.
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static SubscriptionSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			SubscriptionSerializer genericClass = NamespacedObjectRegistry.FindObject<SubscriptionSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new SubscriptionSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, KeyValueRequest request)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, request);
			// Key and Value are written whatever they hold, with no gate like the optional
			// children in the other serializers. SubscriptionId always precedes Watermark.
			ValueWriter.WriteString(xmlWriter, request.Key, "SubscriptionId", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			ValueWriter.WriteString(xmlWriter, request.Value, "Watermark", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of SubscriptionSerializer
} // End of namespace
