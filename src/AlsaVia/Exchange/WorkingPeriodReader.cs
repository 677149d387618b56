/*
 * Fills a ZoneOffset from one working period element. The DayOfWeek text is kept as the ZoneName
 * string, and the start and end minute counts are parsed as Int32 values into BiasMinutes and
 * DaylightBias. WorkingHoursReader calls this reader once for each WorkingPeriod.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;
	
	internal class WorkingPeriodReader : ElementReader<ZoneOffset> {
		public WorkingPeriodReader(string xmlTag) : base(xmlTag) { }
		public static WorkingPeriodReader GetInstance(string xmlTag) {
			WorkingPeriodReader _instance = ElementObjectRegistry.FindElement<WorkingPeriodReader>(xmlTag);
			if (_instance == null) {
				_instance = new WorkingPeriodReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, ZoneOffset @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					string temp;
					switch (xmlReader.LocalName) {
						case "DayOfWeek":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// The day text is copied whole into ZoneName without any parsing.
								temp = xmlReader.Value; @__instance.ZoneName = temp;
								break;
							}
							break;
						case "StartTimeInMinutes":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// Convert.ToInt32 parses the minute count, so "480" becomes 480;
								// text that is not a number throws FormatException.
								temp = xmlReader.Value; @__instance.BiasMinutes = Convert.ToInt32(temp);
								break;
							}
							break;
						case "EndTimeInMinutes":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// An empty <EndTimeInMinutes/> skips the parse and leaves
								// DaylightBias at its previous value.
								temp = xmlReader.Value; @__instance.DaylightBias = Convert.ToInt32(temp);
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
