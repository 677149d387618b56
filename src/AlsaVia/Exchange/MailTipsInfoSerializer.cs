/*
 * Writes a response element made of the common response-message content and, when request.MailTip
 * is set, a MailTips child in the messages namespace. The child serializer is obtained through
 * MailTipsSerializer.Create on each call. The response-message serializer is fetched once per
 * instance in the constructor.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.GetMailTipsResponseMessage">
	// 		<optional>
	//			<element name="m:MailTips">
	//				<ref name="type.ArrayOfMailTips"/>
	//			</element>
	//		</optional>                         
	// 	</define>
	//-----------------------------------------------------------------------------
	internal class MailTipsInfoSerializer : ElementWriter<MailTipRequest>
	{
		/// <summary>
		/// Shared by all WriteXml calls of this instance. It is obtained with a null element name
		/// and this instance's namespace.
		/// </summary>
		private ResponseMessageSerializer2 responseMessageSerializer = null;
		private MailTipsSerializer mailTipsSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public MailTipsInfoSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static MailTipsInfoSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			MailTipsInfoSerializer genericClass = NamespacedObjectRegistry.FindObject<MailTipsInfoSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new MailTipsInfoSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, MailTipRequest request)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, request);
			if (request.MailTip != null)
				{
				// Unlike the GetOrCreate lookups used for the other child serializers in these
				// classes, this call uses Create. The result replaces the field each time a
				// MailTip is present.
				mailTipsSerializer = MailTipsSerializer.Create("MailTips", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailTipsSerializer.WriteXml(xmlWriter, request.MailTip);
				}
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of MailTipsInfoSerializer
} // End of namespace
