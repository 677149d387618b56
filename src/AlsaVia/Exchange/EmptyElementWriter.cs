/*
 * Writes a ResponseDetails as a bare element with no content. The argument is never read, so only
 * ElementName and XmlNamespace affect the output.
 */
using System.Xml;

namespace AlsaVia.Exchange {
	class EmptyElementWriter : ElementWriter<ResponseDetails> {
		public EmptyElementWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {}
		public static EmptyElementWriter GetOrCreate(string elementName, string xmlNamespace) {
			EmptyElementWriter instance = NamespacedObjectRegistry.FindObject<EmptyElementWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new EmptyElementWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		/// <summary>
		/// With a null ElementName nothing is written. Otherwise the result is a single empty
		/// element such as p:Name, where the prefix p comes from XmlNamespaceRegistry.
		/// </summary>
		public override void WriteXml(XmlWriter writer, ResponseDetails details) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
