/*
 * Fills a TransitionRule from one standard-time or daylight-time element by matching child names.
 * The Bias text is parsed as an Int32 into Year, and the DayOrder and Month texts are parsed as
 * Int16 values into Month and Day. The Time, DayOfWeek and Year texts are stored unparsed as
 * strings in Name, Start and End. TimeZoneReader2 calls this reader once for each of the two
 * transition elements.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;
	
	internal class TimeZoneTransitionReader : ElementReader<TransitionRule> {
		public TimeZoneTransitionReader(string xmlTag) : base(xmlTag) { }
		public static TimeZoneTransitionReader GetInstance(string xmlTag) {
			TimeZoneTransitionReader _instance = ElementObjectRegistry.FindElement<TimeZoneTransitionReader>(xmlTag);
			if (_instance == null) {
				_instance = new TimeZoneTransitionReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, TransitionRule @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					string temp;
					switch (xmlReader.LocalName) {
						case "Bias":
							// An empty <Bias/> leaves Year unchanged because there is no text node
							// to read.
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.Year = Convert.ToInt32(temp);
								break;
							}
							break;
						case "Time":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.Name = temp;
								break;
							}
							break;
						case "DayOrder":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// Convert.ToInt16 accepts only -32768 to 32767; text such as
								// "40000" throws OverflowException.
								temp = xmlReader.Value; @__instance.Month = Convert.ToInt16(temp);
								break;
							}
							break;
						case "Month":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								temp = xmlReader.Value; @__instance.Day = Convert.ToInt16(temp);
								break;
							}
							break;
						case "DayOfWeek":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// The DayOfWeek text is kept as a string and is not mapped to any
								// enum value.
								temp = xmlReader.Value; @__instance.Start = temp;
								break;
							}
							break;
						case "Year":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// The Year text is likewise stored as a string, without numeric
								// parsing.
								temp = xmlReader.Value; @__instance.End = temp;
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
