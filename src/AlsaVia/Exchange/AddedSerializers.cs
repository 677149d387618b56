using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes the ResponseMessages of a response: one element per message, named by its kind,
	/// holding the message's common response fields.
	/// </summary>
	internal class ResponseSetSerializer : ElementSerializerBase
	{
		private ResponseMessageSerializer2 messageWriter;

		public ResponseSetSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.messageWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static ResponseSetSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			ResponseSetSerializer instance = NamespacedObjectRegistry.FindObject<ResponseSetSerializer>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new ResponseSetSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public void WriteXml(XmlWriter writer, ResponseMessageContainer container)
		{
			if (this.ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			if (container.Choices != null && container.Choices.Responses != null)
			{
				writer.WriteStartElement("m", "ResponseMessages", "http://schemas.microsoft.com/exchange/services/2006/messages");
				for (int i = 0; i < container.Choices.Responses.Length; i++)
				{
					writer.WriteStartElement("m", container.Choices.ResponseKinds[i].ToString(), "http://schemas.microsoft.com/exchange/services/2006/messages");
					this.messageWriter.WriteContent(writer, container.Choices.Responses[i]);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			if (this.ElementName != null)
				writer.WriteEndElement();
		}
	}
}
