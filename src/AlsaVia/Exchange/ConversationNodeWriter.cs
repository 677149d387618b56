/*
 * Serializes a SettingEntry as a conversation node, writing its Name and Value as message-id
 * strings and passing its Options to the cached ConversationItemsWriter under the name Items.
 * Writers are shared through NamespacedObjectRegistry, keyed by namespace and element name, so one
 * instance serves each pair.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes one conversation node: two message-id strings, then an optional Items element.
	/// </summary>
	internal class ConversationNodeWriter : ElementWriter<SettingEntry>	{
		/// <summary>
		/// Reassigned just before each use, so it holds only the last Items writer fetched and
		/// carries nothing between nodes.
		/// </summary>
		private ConversationItemsWriter conversationItemsWriter;

		public ConversationNodeWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
		}

		public static ConversationNodeWriter GetCached(string elementName, string xmlNamespace)
		{
			ConversationNodeWriter writer = NamespacedObjectRegistry.FindObject<ConversationNodeWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new ConversationNodeWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, SettingEntry node)
		{
			// A null element name writes the children inline with no wrapper, so the closing check
			// below must stay matched with this one.
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			// InternetMessageId must come before ParentInternetMessageId, and both come before
			// Items.
			ValueWriter.WriteString(xmlWriter, node.Name, "InternetMessageId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(xmlWriter, node.Value, "ParentInternetMessageId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// A null options value leaves out Items entirely.
			if (node.Options != null)
			{
				// Items always goes in the types namespace, whatever namespace this writer itself
				// was created with.
				this.conversationItemsWriter = ConversationItemsWriter.GetCached("Items", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.conversationItemsWriter.WriteXml(xmlWriter, node.Options);
			}
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
