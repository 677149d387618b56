/*
 * Fills a SuggestionDay from one suggestion element. The meeting time becomes Day, the work-time
 * flag becomes IsWorkingDay, and the quality text goes through SuggestionQualityParser. The
 * attendee conflict array may mix four element kinds, and each kind is read by its own reader type
 * fetched from the registry under that element's tag. Every result is cast to FreeBusyEntry2 and
 * appended in document order, and the list becomes the Slots array. SuggestionDayResultReader
 * calls this reader for each Suggestion.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Xml;
	
	internal class SuggestionReader : ElementReader<SuggestionDay> {
		/// <summary>
		/// There is one reader field per conflict element kind, and each is refreshed from the
		/// registry whenever its element is met.
		/// </summary>
		private MemberCountsReader groupAttendeeConflictDataReader;
		private PassThroughReader tooBigGroupAttendeeConflictDataReader;
		private SkipElementReader2 unknownAttendeeConflictDataReader;
		private BusyTypeReader individualAttendeeConflictDataReader;
		
		public SuggestionReader(string xmlTag) : base(xmlTag) { }
		public static SuggestionReader GetInstance(string xmlTag) {
			SuggestionReader _instance = ElementObjectRegistry.FindElement<SuggestionReader>(xmlTag);
			if (_instance == null) {
				_instance = new SuggestionReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, SuggestionDay @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					string temp; XmlReader reader2; List<FreeBusyEntry2> listvar;
					switch (xmlReader.LocalName) {
						case "MeetingTime":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// Convert.ToDateTime uses the current culture; unreadable text
								// throws FormatException.
								temp = xmlReader.Value; @__instance.Day = Convert.ToDateTime(temp);
								break;
							}
							break;
						case "IsWorkTime":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// Convert.ToBoolean takes "true" or "false" in any letter case;
								// anything else throws FormatException.
								temp = xmlReader.Value; @__instance.IsWorkingDay = Convert.ToBoolean(temp);
								break;
							}
							break;
						case "SuggestionQuality":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.Quality = SuggestionQualityParser.ParseSuggestionQuality(temp);
								break;
							}
							break;
						case "AttendeeConflictDataArray":
							reader2 = xmlReader.ReadSubtree();
							listvar = new List<FreeBusyEntry2>();
							// The loop runs until HasMoreContent reports that the array subtree is
							// exhausted, advancing reader2 after each node whatever its kind.
							while (HasMoreContent(reader2)) {
								if (xmlReader.NodeType == System.Xml.XmlNodeType.Element) {
									switch (reader2.LocalName) {
										case "GroupAttendeeConflictData":
											
											groupAttendeeConflictDataReader = MemberCountsReader.GetInstance("GroupAttendeeConflictData");
											// The result of CreateAndRead is cast to
											// FreeBusyEntry2, and the cast throws
											// InvalidCastException at run time if the object
											// returned is not one.
											listvar.Add((FreeBusyEntry2)groupAttendeeConflictDataReader.CreateAndRead(reader2.ReadSubtree()));
											SkipAttributesOfElement(xmlReader, "GroupAttendeeConflictData"); break;
										case "TooBigGroupAttendeeConflictData":
											
											tooBigGroupAttendeeConflictDataReader = PassThroughReader.GetInstance("TooBigGroupAttendeeConflictData");
											listvar.Add((FreeBusyEntry2)tooBigGroupAttendeeConflictDataReader.CreateAndRead(reader2.ReadSubtree()));
											SkipAttributesOfElement(xmlReader, "TooBigGroupAttendeeConflictData"); break;
										case "UnknownAttendeeConflictData":
											
											unknownAttendeeConflictDataReader = SkipElementReader2.GetInstance("UnknownAttendeeConflictData");
											// Unknown conflict elements still add an entry, so
											// each of the four recognised element kinds
											// contributes exactly one item to Slots.
											listvar.Add((FreeBusyEntry2)unknownAttendeeConflictDataReader.CreateAndRead(reader2.ReadSubtree()));
											SkipAttributesOfElement(xmlReader, "UnknownAttendeeConflictData"); break;
										case "IndividualAttendeeConflictData":
											
											individualAttendeeConflictDataReader = BusyTypeReader.GetInstance("IndividualAttendeeConflictData");
											listvar.Add((FreeBusyEntry2)individualAttendeeConflictDataReader.CreateAndRead(reader2.ReadSubtree()));
											SkipAttributesOfElement(xmlReader, "IndividualAttendeeConflictData"); break;
									}
								}
								AdvanceReader(reader2);
							}
							// For an array holding one GroupAttendeeConflictData followed by two
							// IndividualAttendeeConflictData elements, Slots ends with three
							// entries in that order.
							@__instance.Slots = listvar.ToArray();
							break;
					}
				}
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
