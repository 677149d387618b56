/*
 * Serializes a user configuration names request as the base request content followed by an
 * optional UserConfiguration element. The whole is wrapped in an element named by the writer when
 * that name is not null. Create returns a cached instance per namespace and element name.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a user configuration request that holds a single configuration element.
	/// </summary>
	internal class UserConfigurationWriter : ElementWriter<GetUserConfigurationNamesRequest> {
		private ExchangeElement2 baseWriter;
		private UserConfigurationSerializer configurationSerializer;
		public UserConfigurationWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// Created once per writer; the null name makes the base content appear directly inside
			// this writer's element.
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static UserConfigurationWriter Create(string elementName, string xmlNamespace) {
			UserConfigurationWriter writer = NamespacedObjectRegistry.FindObject<UserConfigurationWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new UserConfigurationWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, GetUserConfigurationNamesRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// ConfigurationFolder is written as the UserConfiguration element, and only when it is
			// not null.
			if (request.ConfigurationFolder != null) {
				// The serializer is fetched by element name and namespace on each write, so the
				// field holds whatever the last lookup returned.
				configurationSerializer = UserConfigurationSerializer.GetOrCreate("UserConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages");
				configurationSerializer.WriteXml(xmlWriter, request.ConfigurationFolder);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
