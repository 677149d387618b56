/*
 * Fills a FreeBusyInterval from one calendar event element. The start and end texts become
 * DateTime values, and the busy type text goes through LegacyFreeBusyParser. A nested details
 * element is handed to CalendarEventDetailsReader on a subtree reader, so that child reader sees
 * only that element and its descendants.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;
	
	internal class CalendarEventReader : ElementReader<FreeBusyInterval> {
		/// <summary>
		/// Holds the details reader fetched from the registry at the last details element; it is
		/// reassigned each time one is met rather than set at construction.
		/// </summary>
		private CalendarEventDetailsReader calendarEventDetailsReader;
		
		public CalendarEventReader(string xmlTag) : base(xmlTag) { }
		public static CalendarEventReader GetInstance(string xmlTag) {
			CalendarEventReader _instance = ElementObjectRegistry.FindElement<CalendarEventReader>(xmlTag);
			if (_instance == null) {
				_instance = new CalendarEventReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, FreeBusyInterval @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					string temp;
					switch (xmlReader.LocalName) {
						case "StartTime":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// Convert.ToDateTime parses with the current culture; text it
								// cannot read throws FormatException and aborts the read.
								temp = xmlReader.Value; @__instance.Start = Convert.ToDateTime(temp);
								break;
							}
							break;
						case "EndTime":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.End = Convert.ToDateTime(temp);
								break;
							}
							break;
						case "BusyType":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.Status = LegacyFreeBusyParser.ParseLegacyFreeBusy(temp);
								break;
							}
							break;
						case "CalendarEventDetails":
							
							calendarEventDetailsReader = CalendarEventDetailsReader.GetInstance("CalendarEventDetails");
							// ReadSubtree limits the child reader to the details element, and the
							// FreeBusyDetail returned by CreateAndRead replaces any earlier
							// Detail.
							@__instance.Detail = calendarEventDetailsReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "CalendarEventDetails"); break;
					}
				}
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
