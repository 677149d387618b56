/*
 * Fills a TimeZoneDefinition from a working hours element. The TimeZone child is read by
 * TimeZoneReader2 into Rules. Each WorkingPeriod in the working period array is read by
 * WorkingPeriodReader into a list that is stored as the Zones array. FreeBusyViewReader calls this
 * reader and stores its result in the view's TimeZone property.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Xml;
	
	internal class WorkingHoursReader : ElementReader<TimeZoneDefinition> {
		/// <summary>
		/// Both reader fields are fetched from the registry each time their element is met.
		/// </summary>
		private TimeZoneReader2 timeZoneReader;
		private WorkingPeriodReader workingPeriodReader;
		
		public WorkingHoursReader(string xmlTag) : base(xmlTag) { }
		public static WorkingHoursReader GetInstance(string xmlTag) {
			WorkingHoursReader _instance = ElementObjectRegistry.FindElement<WorkingHoursReader>(xmlTag);
			if (_instance == null) {
				_instance = new WorkingHoursReader(xmlTag);
				ElementObjectRegistry.RegisterElement(_instance);
			}
			return _instance;
		}
		
		public override void ReadContent(System.Xml.XmlReader xmlReader, TimeZoneDefinition @__instance) {
			if (ReadUntilElement(xmlReader)) AdvanceReader(xmlReader);
			
			do {
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute) {
					XmlReader reader2; List<ZoneOffset> listvar;
					switch (xmlReader.LocalName) {
						case "TimeZone":
							
							timeZoneReader = TimeZoneReader2.GetInstance("TimeZone");
							// The time zone rules object from the subtree read replaces any
							// earlier Rules.
							@__instance.Rules = timeZoneReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "TimeZone"); break;
						case "WorkingPeriodArray":
							// ReadSubtree returns a reader over the array and its descendants
							// only, so the loop below stops at the array's close.
							reader2 = xmlReader.ReadSubtree();
							listvar = new List<ZoneOffset>();
							while (HasMoreContent(reader2)) {
								if (xmlReader.NodeType == System.Xml.XmlNodeType.Element) {
									switch (reader2.LocalName) {
										case "WorkingPeriod":
											
											workingPeriodReader = WorkingPeriodReader.GetInstance("WorkingPeriod");
											listvar.Add(workingPeriodReader.CreateAndRead(reader2.ReadSubtree()));
											SkipAttributesOfElement(xmlReader, "WorkingPeriod"); break;
									}
								}
								AdvanceReader(reader2);
							}
							// Zones is replaced as a whole, so periods read from one array are
							// never merged with earlier values.
							@__instance.Zones = listvar.ToArray();
							break;
					}
				}
				if (HasElementName) { AdvanceReader(xmlReader); }
			} while (CanReadElement(xmlReader));
		}
	}
}
