/*
 * Fills a FreeBusyView from a free/busy view element. The view type text is parsed by
 * FreeBusyViewTypeParser, and the merged text is copied as it stands. Each calendar event in the
 * event array is read by CalendarEventReader into a list that becomes the Intervals array. The
 * working hours element is read by WorkingHoursReader, so this reader sits between
 * FreeBusyResponseReader above and the event and working-hours readers below.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Xml;
	
	internal class FreeBusyViewReader : ElementReader<FreeBusyView> {
		private CalendarEventReader calendarEventReader;
		private WorkingHoursReader workingHoursReader;
		
		public FreeBusyViewReader(string xmlTag) : base(xmlTag) { }
		public static FreeBusyViewReader GetInstance(string xmlTag) {
			FreeBusyViewReader _instance = ElementObjectRegistry.FindElement<FreeBusyViewReader>(xmlTag);
			if (_instance == null) {
				_instance = new FreeBusyViewReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, FreeBusyView @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					// These locals are declared per pass and used only by the case that needs
					// them.
					string temp; XmlReader reader2; List<FreeBusyInterval> listvar;
					switch (xmlReader.LocalName) {
						case "FreeBusyViewType":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.ViewType = FreeBusyViewTypeParser.ParseFreeBusyViewType(temp);
								break;
							}
							break;
						case "MergedFreeBusy":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// The merged free/busy text is kept as an unparsed string.
								temp = xmlReader.Value; @__instance.MergedFreeBusy = temp;
								break;
							}
							break;
						case "CalendarEventArray":
							// reader2 covers only the array element, so HasMoreContent over it
							// ends at the array's close rather than at the end of the view.
							reader2 = xmlReader.ReadSubtree();
							listvar = new List<FreeBusyInterval>();
							while (HasMoreContent(reader2)) {
								if (xmlReader.NodeType == System.Xml.XmlNodeType.Element) {
									switch (reader2.LocalName) {
										case "CalendarEvent":
											
											calendarEventReader = CalendarEventReader.GetInstance("CalendarEvent");
											listvar.Add(calendarEventReader.CreateAndRead(reader2.ReadSubtree()));
											SkipAttributesOfElement(xmlReader, "CalendarEvent"); break;
									}
								}
								AdvanceReader(reader2);
							}
							// Intervals is replaced by a new array even when no event was read, so
							// a present but empty array element gives an empty array, not null.
							@__instance.Intervals = listvar.ToArray();
							break;
						case "WorkingHours":
							
							workingHoursReader = WorkingHoursReader.GetInstance("WorkingHours");
							// The working-hours result is stored in the view's TimeZone property.
							@__instance.TimeZone = workingHoursReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "WorkingHours"); break;
					}
				}
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
