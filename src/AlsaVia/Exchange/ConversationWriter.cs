using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes one conversation: an optional ConversationId, then SyncState, then an optional
	/// ConversationNodes list, in that order.
	/// </summary>
	internal class ConversationWriter : ElementWriter<MailboxSettings>	{
		private ItemIdWriter itemIdWriter;
		private ConversationNodeWriter conversationNodeWriter;

		public ConversationWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
		}

		public static ConversationWriter GetCached(string elementName, string xmlNamespace)
		{
			ConversationWriter writer = NamespacedObjectRegistry.FindObject<ConversationWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new ConversationWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, MailboxSettings conversation)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			// A null owner leaves out ConversationId, and SyncState is still written.
			if (conversation.Owner != null)
			{
				this.itemIdWriter = ItemIdWriter.GetOrCreate("ConversationId", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.itemIdWriter.WriteXml(xmlWriter, conversation.Owner);
			}
			ValueWriter.WriteBase64(xmlWriter, conversation.Signature, "SyncState", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// A null rules array leaves out ConversationNodes; an empty array writes an empty
			// element. Nodes are written in array order.
			if (conversation.Rules != null)
			{
				xmlWriter.WriteStartElement("t", "ConversationNodes", "http://schemas.microsoft.com/exchange/services/2006/types");
				SettingEntry[] nodes = conversation.Rules;
				for (int j = 0; j < nodes.Length; j++)
				{
					SettingEntry node = nodes[j];
					this.conversationNodeWriter = ConversationNodeWriter.GetCached("ConversationNode", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.conversationNodeWriter.WriteXml(xmlWriter, node);
				}
				xmlWriter.WriteEndElement();
			}
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
