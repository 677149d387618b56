/*
 * Reads one element and copies the text of its ExternalDirectoryObjectId child into a FieldName's
 * Name, ignoring every other child; GetInstance hands out the registry's reader for a tag and
 * creates and registers one only when the lookup finds none.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;
	
	internal class ExternalDirectoryObjectReader : ElementReader<FieldName> {
		public ExternalDirectoryObjectReader(string xmlTag) : base(xmlTag) { }
		public static ExternalDirectoryObjectReader GetInstance(string xmlTag) {
			ExternalDirectoryObjectReader _instance = ElementObjectRegistry.FindElement<ExternalDirectoryObjectReader>(xmlTag);
			if (_instance == null) {
				_instance = new ExternalDirectoryObjectReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, FieldName @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					string temp;
					switch (xmlReader.LocalName) {
						case "ExternalDirectoryObjectId":
							// An empty <ExternalDirectoryObjectId/> has no text node, so Name is
							// left as it was.
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.Name = temp;
								break;
							}
							break;
					}
				}
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
