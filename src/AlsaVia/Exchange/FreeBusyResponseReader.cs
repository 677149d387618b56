/*
 * Builds a FreeBusyResponse from one response element by handing its two known children to other
 * readers: the response message goes to ResponseMessageReader2 and the free/busy view goes to
 * FreeBusyViewReader. Each child is read from its own subtree reader, and the resulting object is
 * stored on the response. Other children are passed over, and if a child appears twice the later
 * one wins.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;
	
	internal class FreeBusyResponseReader : ElementReader<FreeBusyResponse> {
		/// <summary>
		/// Both child reader fields are refreshed from the registry each time their element is met.
		/// </summary>
		private ResponseMessageReader2 responseMessageReader;
		private FreeBusyViewReader freeBusyViewReader;
		
		public FreeBusyResponseReader(string xmlTag) : base(xmlTag) { }
		public static FreeBusyResponseReader GetInstance(string xmlTag) {
			FreeBusyResponseReader _instance = ElementObjectRegistry.FindElement<FreeBusyResponseReader>(xmlTag);
			if (_instance == null) {
				_instance = new FreeBusyResponseReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, FreeBusyResponse @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					switch (xmlReader.LocalName) {
						case "ResponseMessage":
							
							responseMessageReader = ResponseMessageReader2.GetInstance("ResponseMessage");
							// The subtree confines ResponseMessageReader2 to this element, so it
							// cannot run on into a sibling such as FreeBusyView.
							@__instance.Response = responseMessageReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "ResponseMessage"); break;
						case "FreeBusyView":
							
							freeBusyViewReader = FreeBusyViewReader.GetInstance("FreeBusyView");
							// The view object returned here replaces any View set by an earlier
							// FreeBusyView element.
							@__instance.View = freeBusyViewReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "FreeBusyView"); break;
					}
				}
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
