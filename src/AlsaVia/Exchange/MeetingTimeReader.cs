/*
 * Fills a ModifiedOccurrence from ProposedStart and ProposedEnd and sends every other element or
 * attribute to an ObjectItemReader, which continues the chain. ProposedStart text goes to
 * OriginalStart2 with HasOriginalStart, ProposedEnd text to NewStart with HasNewStart.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class MeetingTimeReader : ElementReader<ModifiedOccurrence>
	{
		private ObjectItemReader objectItemReader;

		public MeetingTimeReader (string name) : base (name)
		{
			this.objectItemReader = ObjectItemReader.GetOrCreate(null);
		}

		public static MeetingTimeReader GetOrCreate(string name)
		{
			MeetingTimeReader meetingTimeReader = ElementObjectRegistry.FindElement<MeetingTimeReader>(name);
			if (meetingTimeReader == null)
			{
				meetingTimeReader = new MeetingTimeReader(name);
				ElementObjectRegistry.RegisterElement(meetingTimeReader);
			}
			return meetingTimeReader;
		}

		public override void ReadContent(XmlReader reader, ModifiedOccurrence occurrence)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					if (!(localName == "ProposedStart"))
					{
						if (!(localName == "ProposedEnd"))
						{
							// Any name other than the two proposed times falls through here, so
							// fields further down the chain are filled from the same reader.
							this.objectItemReader.ReadContent(reader, occurrence);
						}
						else
						{
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								occurrence.NewStart = Convert.ToDateTime(value);
								occurrence.HasNewStart = true;
							}
						}
					}
					else
					{
						// An empty ProposedStart leaves OriginalStart2 and HasOriginalStart
						// unchanged; otherwise the text child is parsed by Convert.ToDateTime,
						// which throws FormatException on unparsable text.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string value = reader.Value;
							occurrence.OriginalStart2 = Convert.ToDateTime(value);
							occurrence.HasOriginalStart = true;
						}
					}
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
