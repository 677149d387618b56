/*
 * Serializes a user configuration fetch: the base request content, an optional
 * UserConfigurationName element, then a UserConfigurationProperties enum that goes out on every
 * call. Because the name is written before the properties, the properties element always comes
 * last inside the optional wrapper. Create reuses one registered writer per namespace and element
 * name.
 */
using AlsaVia.Exchange;
using System;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a user configuration fetch made of a name plus the properties to return.
	/// </summary>
	internal class UserConfigurationPropertiesWriter : ElementWriter<GetUserConfigurationRequest> {
		private ExchangeElement2 baseWriter;
		private FolderWithNameWriter nameWriter;
		public UserConfigurationPropertiesWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static UserConfigurationPropertiesWriter Create(string elementName, string xmlNamespace) {
			// For "ns" with "Req" this looks up "ns/Req"; when nothing is found it builds a new
			// writer and registers it for later calls.
			UserConfigurationPropertiesWriter writer = NamespacedObjectRegistry.FindObject<UserConfigurationPropertiesWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new UserConfigurationPropertiesWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, GetUserConfigurationRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// A null name writes no UserConfigurationName element, which leaves only the base
			// content and the properties value.
			if (request.ConfigurationName != null) {
				nameWriter = FolderWithNameWriter.Create("UserConfigurationName", "http://schemas.microsoft.com/exchange/services/2006/messages");
				nameWriter.WriteXml(xmlWriter, request.ConfigurationName);
			}
			// The properties enum is always written, even when no name was given.
			ValueWriter.WriteEnum(xmlWriter, (Enum) request.Properties, "UserConfigurationProperties", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
