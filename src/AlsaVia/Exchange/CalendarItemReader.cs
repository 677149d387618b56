/*
 * Reads a DeletedOccurrence by handing every element or attribute node it reaches to a
 * MeetingTimeReader, adding no element names of its own; that reader starts the chain that ends in
 * MessageReader.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class CalendarItemReader : ElementReader<DeletedOccurrence>
	{
		private MeetingTimeReader meetingTimeReader;

		public CalendarItemReader (string name) : base (name)
		{
			// The MeetingTimeReader is fetched once at construction through GetOrCreate with a
			// null name, not per element.
			this.meetingTimeReader = MeetingTimeReader.GetOrCreate(null);
		}

		public static CalendarItemReader GetOrCreate(string name)
		{
			CalendarItemReader calendarItemReader = ElementObjectRegistry.FindElement<CalendarItemReader>(name);
			if (calendarItemReader == null)
			{
				calendarItemReader = new CalendarItemReader(name);
				ElementObjectRegistry.RegisterElement(calendarItemReader);
			}
			return calendarItemReader;
		}

		public override void ReadContent(XmlReader reader, DeletedOccurrence occurrence)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					// The occurrence is passed on as the ModifiedOccurrence that MeetingTimeReader
					// expects, so its ProposedStart and ProposedEnd handling and further
					// forwarding apply.
					this.meetingTimeReader.ReadContent(reader, occurrence);
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
