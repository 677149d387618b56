/*
 * Serializes a create request for a user configuration: the base request content, then the
 * ConfigurationFolder value as a UserConfiguration element when it is present, all inside an
 * optional wrapper element. Create caches one writer per namespace and element name.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a create request that carries the full user configuration.
	/// </summary>
	internal class UserConfigurationDetailWriter : ElementWriter<CreateUserConfigurationRequest> {
		private ExchangeElement2 baseWriter;
		/// <summary>
		/// Filled from the serializer registry each time a configuration is written, not in the
		/// constructor.
		/// </summary>
		private UserConfigurationSerializer configurationSerializer;
		public UserConfigurationDetailWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static UserConfigurationDetailWriter Create(string elementName, string xmlNamespace) {
			UserConfigurationDetailWriter writer = NamespacedObjectRegistry.FindObject<UserConfigurationDetailWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new UserConfigurationDetailWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, CreateUserConfigurationRequest request) {
			if (ElementName != null) {
				// With a null ElementName no wrapper is opened, and the matching end call below is
				// skipped too, so the start and end checks must stay in step.
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// The same element name and serializer are used here as in the user configuration
			// names writer.
			if (request.ConfigurationFolder != null) {
				configurationSerializer = UserConfigurationSerializer.GetOrCreate("UserConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages");
				configurationSerializer.WriteXml(xmlWriter, request.ConfigurationFolder);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
