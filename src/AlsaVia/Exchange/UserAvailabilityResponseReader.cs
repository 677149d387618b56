/*
 * Reads the top-level availability response into a MultiFreeBusyResponse. Each FreeBusyResponse
 * inside the response array is read by FreeBusyResponseReader and collected into Responses. The
 * SuggestionsResponse child is read by SuggestionsResponseReader into Suggestions. From here
 * control descends into the free/busy branch (view, events and working hours) and the suggestion
 * branch (day results, suggestions and conflicts), with each nested element read from its own
 * subtree reader.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Xml;
	
	internal class UserAvailabilityResponseReader : ElementReader<MultiFreeBusyResponse> {
		/// <summary>
		/// These reader fields are refreshed from the registry each time their element is met.
		/// </summary>
		private FreeBusyResponseReader freeBusyResponseReader;
		private SuggestionsResponseReader suggestionsResponseReader;
		
		public UserAvailabilityResponseReader(string xmlTag) : base(xmlTag) { }
		public static UserAvailabilityResponseReader GetInstance(string xmlTag) {
			UserAvailabilityResponseReader _instance = ElementObjectRegistry.FindElement<UserAvailabilityResponseReader>(xmlTag);
			if (_instance == null) {
				_instance = new UserAvailabilityResponseReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, MultiFreeBusyResponse @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					XmlReader reader2; List<FreeBusyResponse> listvar;
					switch (xmlReader.LocalName) {
						case "FreeBusyResponseArray":
							// reader2 is limited to the response array, so the inner loop ends at
							// the array's close tag.
							reader2 = xmlReader.ReadSubtree();
							listvar = new List<FreeBusyResponse>();
							while (HasMoreContent(reader2)) {
								if (xmlReader.NodeType == System.Xml.XmlNodeType.Element) {
									switch (reader2.LocalName) {
										case "FreeBusyResponse":
											
											freeBusyResponseReader = FreeBusyResponseReader.GetInstance("FreeBusyResponse");
											listvar.Add(freeBusyResponseReader.CreateAndRead(reader2.ReadSubtree()));
											SkipAttributesOfElement(xmlReader, "FreeBusyResponse"); break;
									}
								}
								AdvanceReader(reader2);
							}
							// Responses keeps document order: three FreeBusyResponse elements
							// yield a three-item array, and none yields an empty one.
							@__instance.Responses = listvar.ToArray();
							break;
						case "SuggestionsResponse":
							
							suggestionsResponseReader = SuggestionsResponseReader.GetInstance("SuggestionsResponse");
							// Suggestions does not depend on the array, so either child may be
							// absent, leaving its property as it was.
							@__instance.Suggestions = suggestionsResponseReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "SuggestionsResponse"); break;
					}
				}
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
