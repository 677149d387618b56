using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes a mailbox-settings response: the status content, then the settings as a Conversation
	/// element when the settings are present.
	/// </summary>
	internal class ConversationHolderWriter : ElementWriter<MailboxSettingsResponse>	{
		private ResponseMessageSerializer2 responseSerializer;
		private ConversationWriter conversationWriter;

		public ConversationHolderWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
			this.responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static ConversationHolderWriter GetCached(string elementName, string xmlNamespace)
		{
			ConversationHolderWriter writer = NamespacedObjectRegistry.FindObject<ConversationHolderWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new ConversationHolderWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, MailboxSettingsResponse response)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			this.responseSerializer.WriteContent(xmlWriter, response);
			// A null settings value leaves out Conversation; the wrapper is still closed below.
			if (response.Settings != null)
			{
				this.conversationWriter = ConversationWriter.GetCached("Conversation", "http://schemas.microsoft.com/exchange/services/2006/messages");
				this.conversationWriter.WriteXml(xmlWriter, response.Settings);
			}
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
