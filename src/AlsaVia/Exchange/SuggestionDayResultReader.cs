/*
 * Fills a SuggestionWeek from one suggestion day result. The Date text becomes WeekStart, and the
 * day quality text goes through SuggestionQualityParser. The suggestion array is read element by
 * element, with each Suggestion child passed on a subtree to SuggestionReader, and the gathered
 * results are stored as the Days array. SuggestionsResponseReader calls this reader once for each
 * SuggestionDayResult it meets.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Xml;
	
	internal class SuggestionDayResultReader : ElementReader<SuggestionWeek> {
		/// <summary>
		/// Refreshed from the registry under the "Suggestion" tag for every suggestion read.
		/// </summary>
		private SuggestionReader suggestionReader;
		
		public SuggestionDayResultReader(string xmlTag) : base(xmlTag) { }
		public static SuggestionDayResultReader GetInstance(string xmlTag) {
			SuggestionDayResultReader _instance = ElementObjectRegistry.FindElement<SuggestionDayResultReader>(xmlTag);
			if (_instance == null) {
				_instance = new SuggestionDayResultReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, SuggestionWeek @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					string temp; XmlReader reader2; List<SuggestionDay> listvar;
					switch (xmlReader.LocalName) {
						case "Date":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// Convert.ToDateTime uses the current culture, and malformed text
								// throws FormatException, ending the read.
								temp = xmlReader.Value; @__instance.WeekStart = Convert.ToDateTime(temp);
								break;
							}
							break;
						case "DayQuality":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.Quality = SuggestionQualityParser.ParseSuggestionQuality(temp);
								break;
							}
							break;
						case "SuggestionArray":
							reader2 = xmlReader.ReadSubtree();
							listvar = new List<SuggestionDay>();
							// Each pass looks at the node reader2 is on and then advances it, so
							// nodes inside the array other than Suggestion are stepped over.
							while (HasMoreContent(reader2)) {
								if (xmlReader.NodeType == System.Xml.XmlNodeType.Element) {
									switch (reader2.LocalName) {
										case "Suggestion":
											
											suggestionReader = SuggestionReader.GetInstance("Suggestion");
											listvar.Add(suggestionReader.CreateAndRead(reader2.ReadSubtree()));
											SkipAttributesOfElement(xmlReader, "Suggestion"); break;
									}
								}
								AdvanceReader(reader2);
							}
							// An array element with no Suggestion children still yields an empty,
							// non-null Days array.
							@__instance.Days = listvar.ToArray();
							break;
					}
				}
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
