using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes a client-extensions response: the status content, an optional ClientExtensions list,
	/// then RawMasterTableXml.
	/// </summary>
	internal class ClientExtensionListWriter : ElementWriter<ClientExtensionsResponse>	{
		private ResponseMessageSerializer2 responseSerializer;
		private ClientExtensionWriter clientExtensionWriter;

		public ClientExtensionListWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
			this.responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static ClientExtensionListWriter GetCached(string elementName, string xmlNamespace)
		{
			ClientExtensionListWriter writer = NamespacedObjectRegistry.FindObject<ClientExtensionListWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new ClientExtensionListWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, ClientExtensionsResponse response)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			this.responseSerializer.WriteContent(xmlWriter, response);
			// A null extension array leaves out ClientExtensions; an empty array writes an empty
			// element.
			if (response.Extensions != null)
			{
				xmlWriter.WriteStartElement("m", "ClientExtensions", "http://schemas.microsoft.com/exchange/services/2006/messages");
				ClientExtension[] extensions = response.Extensions;
				for (int j = 0; j < extensions.Length; j++)
				{
					ClientExtension extension = extensions[j];
					// Each extension is written as ClientExtension in the types namespace, while
					// the list element itself is in the messages namespace.
					this.clientExtensionWriter = ClientExtensionWriter.GetCached("ClientExtension", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.clientExtensionWriter.WriteXml(xmlWriter, extension);
				}
				xmlWriter.WriteEndElement();
			}
			// Written after the list, so RawMasterTableXml always follows ClientExtensions in the
			// output.
			ValueWriter.WriteString(xmlWriter, response.Version, "RawMasterTableXml", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
