/*
 * Fills a FreeBusyDetail from one calendar event details element by walking the reader node by
 * node and matching each element's local name. Matched text elements are copied into properties,
 * and the boolean ones are parsed with Convert.ToBoolean; other elements are passed over.
 * Instances come from GetInstance, which reuses what the shared registry returns for the tag and
 * builds and registers a new reader only when the lookup finds none.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;
	
	internal class CalendarEventDetailsReader : ElementReader<FreeBusyDetail> {
		public CalendarEventDetailsReader(string xmlTag) : base(xmlTag) { }
		/// <summary>
		/// Returns the reader found in the registry for this tag, or creates one and registers it
		/// so a later lookup with the same tag can find it.
		/// </summary>
		public static CalendarEventDetailsReader GetInstance(string xmlTag) {
			CalendarEventDetailsReader _instance = ElementObjectRegistry.FindElement<CalendarEventDetailsReader>(xmlTag);
			if (_instance == null) {
				_instance = new CalendarEventDetailsReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, FreeBusyDetail @__instance) {
			// Positions the reader before the loop inspects its first node; because the loop is a
			// do-while, its body runs once even if nothing follows.
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					string temp;
					switch (xmlReader.LocalName) {
						case "ID":
							// A self-closing element such as <ID/> has no text node to step into,
							// so the property keeps whatever value it held before.
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// Read steps onto the child text node so that Value yields the
								// element's text, which is assigned here to Subject.
								temp = xmlReader.Value; @__instance.Subject = temp;
								break;
							}
							break;
						case "Subject":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.Location = temp;
								break;
							}
							break;
						case "Location":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.Organizer = temp;
								break;
							}
							break;
						case "IsMeeting":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// Convert.ToBoolean accepts only "true" or "false" in any letter
								// case, with surrounding spaces allowed; other text such as "1"
								// throws FormatException and ends the whole read.
								temp = xmlReader.Value; @__instance.IsAllDay = Convert.ToBoolean(temp);
								break;
							}
							break;
						case "IsRecurring":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.IsPrivate = Convert.ToBoolean(temp);
								break;
							}
							break;
						case "IsException":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.IsMeeting = Convert.ToBoolean(temp);
								break;
							}
							break;
						case "IsReminderSet":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.IsRecurring = Convert.ToBoolean(temp);
								break;
							}
							break;
						case "IsPrivate":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.IsCancelled = Convert.ToBoolean(temp);
								break;
							}
							break;
					}
				}
				// The reader moves on only when HasElementName is true; CanReadElement then
				// decides from the current node whether another pass is made.
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
