/*
 * Collects every TimeZoneDefinition child into BatchEntries.Entries, parsing each with
 * TimeZoneTransitionsReader; elements with other names are ignored. Entries already on the object
 * are kept, and the new definitions are appended after them.
 */
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange {
	class TimeZoneListReader : ElementReader<BatchEntries> {
		private TimeZoneTransitionsReader timeZoneTransitionsReader;
		public TimeZoneListReader(string elementName) : base(elementName) { }
		public static TimeZoneListReader GetCachedReader(string elementName) {
			TimeZoneListReader reader = ElementObjectRegistry.FindElement<TimeZoneListReader>(elementName);
			if (reader == null) {
				reader = new TimeZoneListReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, BatchEntries entries) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			List<TimezoneDefinition> list;
			if (entries.Entries == null) {
				list = new List<TimezoneDefinition>();
			} else {
				list = new List<TimezoneDefinition>(entries.Entries);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null && name == "TimeZoneDefinition") {
						timeZoneTransitionsReader = TimeZoneTransitionsReader.GetOrCreate("TimeZoneDefinition");
						list.Add(timeZoneTransitionsReader.CreateAndRead(reader.ReadSubtree()));
						SkipAttributesOfElement(reader, "TimeZoneDefinition");
					}
				}
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
			// The array is rebuilt even when nothing matched, so Entries becomes an empty array
			// rather than staying null; two existing entries plus three new definitions give five.
			entries.Entries = list.ToArray();
		}
	}
}
