/*
 * Serializes a delete request for a user configuration as the base request content followed by an
 * optional UserConfigurationName element. That element comes from the same name writer the fetch
 * request uses. Instances are cached per namespace and element name.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a delete request, which identifies the configuration by its name alone.
	/// </summary>
	internal class UserConfigurationNameWriter : ElementWriter<DeleteUserConfigurationRequest> {
		private ExchangeElement2 baseWriter;
		/// <summary>
		/// Set from FolderWithNameWriter.Create only when a name is present, so it stays null until
		/// the first request that carries a name.
		/// </summary>
		private FolderWithNameWriter nameWriter;
		public UserConfigurationNameWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static UserConfigurationNameWriter Create(string elementName, string xmlNamespace) {
			UserConfigurationNameWriter writer = NamespacedObjectRegistry.FindObject<UserConfigurationNameWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new UserConfigurationNameWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, DeleteUserConfigurationRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// When the name is null the request body holds only the base content.
			if (request.ConfigurationName != null) {
				// The name element uses the messages namespace and follows the base content
				// written above.
				nameWriter = FolderWithNameWriter.Create("UserConfigurationName", "http://schemas.microsoft.com/exchange/services/2006/messages");
				nameWriter.WriteXml(xmlWriter, request.ConfigurationName);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
