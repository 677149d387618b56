/*
 * Fills a TimeZoneRules from a time zone element. The Bias text is parsed as an Int32 into
 * Version, and the StandardTime and DaylightTime children are each read by a
 * TimeZoneTransitionReader fetched under that child's own tag. WorkingHoursReader uses this reader
 * for the TimeZone element.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;
	
	internal class TimeZoneReader2 : ElementReader<TimeZoneRules> {
		/// <summary>
		/// The same field serves both transition elements, so it holds whichever reader was fetched
		/// last.
		/// </summary>
		private TimeZoneTransitionReader transitionReader;
		
		public TimeZoneReader2(string xmlTag) : base(xmlTag) { }
		public static TimeZoneReader2 GetInstance(string xmlTag) {
			TimeZoneReader2 _instance = ElementObjectRegistry.FindElement<TimeZoneReader2>(xmlTag);
			if (_instance == null) {
				_instance = new TimeZoneReader2(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, TimeZoneRules @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					string temp;
					switch (xmlReader.LocalName) {
						case "Bias":
							if (!xmlReader.IsEmptyElement) {
								xmlReader.Read();
								// Convert.ToInt32 throws FormatException on text that is not a
								// number and OverflowException outside the Int32 range.
								temp = xmlReader.Value; @__instance.Version = Convert.ToInt32(temp);
								break;
							}
							break;
						case "StandardTime":
							
							transitionReader = TimeZoneTransitionReader.GetInstance("StandardTime");
							@__instance.StandardTime = transitionReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "StandardTime"); break;
						case "DaylightTime":
							
							// Fetching the reader under "DaylightTime" keys the registry lookup to
							// this element's tag instead of reusing the StandardTime reader.
							transitionReader = TimeZoneTransitionReader.GetInstance("DaylightTime");
							@__instance.DaylightTime = transitionReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "DaylightTime"); break;
					}
				}
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
