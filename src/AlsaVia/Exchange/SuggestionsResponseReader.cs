/*
 * Fills a SuggestionsResponse. The response message child is read by ResponseMessageReader2 into
 * Response, and the suggestion day result array is walked with a subtree reader. Each
 * SuggestionDayResult is read by SuggestionDayResultReader and collected into the Weeks array.
 * UserAvailabilityResponseReader calls this reader for the SuggestionsResponse element, which
 * makes it the top of the suggestion branch running down through SuggestionDayResultReader and
 * SuggestionReader.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Xml;
	
	internal class SuggestionsResponseReader : ElementReader<SuggestionsResponse> {
		/// <summary>
		/// This reader and FreeBusyResponseReader both fetch their response message reader from the
		/// registry under the same "ResponseMessage" tag.
		/// </summary>
		private ResponseMessageReader2 responseMessageReader;
		private SuggestionDayResultReader suggestionDayResultReader;
		
		public SuggestionsResponseReader(string xmlTag) : base(xmlTag) { }
		public static SuggestionsResponseReader GetInstance(string xmlTag) {
			SuggestionsResponseReader _instance = ElementObjectRegistry.FindElement<SuggestionsResponseReader>(xmlTag);
			if (_instance == null) {
				_instance = new SuggestionsResponseReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, SuggestionsResponse @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					XmlReader reader2; List<SuggestionWeek> listvar;
					switch (xmlReader.LocalName) {
						case "ResponseMessage":
							
							responseMessageReader = ResponseMessageReader2.GetInstance("ResponseMessage");
							// The response message object replaces any earlier Response; the array
							// below does not depend on it.
							@__instance.Response = responseMessageReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "ResponseMessage"); break;
						case "SuggestionDayResultArray":
							// The subtree reader stops at the array's end tag, bounding the inner
							// loop to this array.
							reader2 = xmlReader.ReadSubtree();
							listvar = new List<SuggestionWeek>();
							while (HasMoreContent(reader2)) {
								if (xmlReader.NodeType == System.Xml.XmlNodeType.Element) {
									switch (reader2.LocalName) {
										case "SuggestionDayResult":
											
											suggestionDayResultReader = SuggestionDayResultReader.GetInstance("SuggestionDayResult");
											listvar.Add(suggestionDayResultReader.CreateAndRead(reader2.ReadSubtree()));
											SkipAttributesOfElement(xmlReader, "SuggestionDayResult"); break;
									}
								}
								AdvanceReader(reader2);
							}
							// Weeks gets one entry per SuggestionDayResult read, in document
							// order; for two results it holds two SuggestionWeek objects, and for
							// none an empty array.
							@__instance.Weeks = listvar.ToArray();
							break;
					}
				}
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
