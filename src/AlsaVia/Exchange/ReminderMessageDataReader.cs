/*
 * Fills a TimezoneInfo from a ReminderMessageData element, matching children by local name:
 * ReminderText goes to Id, Location to Name, StartTime to Start with HasStart and EndTime to End
 * with HasEnd. MessageReader stores the result in the item's Timezone.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class ReminderMessageDataReader : ElementReader<TimezoneInfo>
	{
		public ReminderMessageDataReader (string name) : base (name)
		{
		}

		public static ReminderMessageDataReader GetOrCreate(string name)
		{
			ReminderMessageDataReader reminderMessageDataReader = ElementObjectRegistry.FindElement<ReminderMessageDataReader>(name);
			if (reminderMessageDataReader == null)
			{
				reminderMessageDataReader = new ReminderMessageDataReader(name);
				ElementObjectRegistry.RegisterElement(reminderMessageDataReader);
			}
			return reminderMessageDataReader;
		}

		public override void ReadContent(XmlReader reader, TimezoneInfo reminder)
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
					if (localName != null)
					{
						if (!(localName == "ReminderText"))
						{
							if (!(localName == "Location"))
							{
								if (!(localName == "StartTime"))
								{
									// EndTime combines the name test and the empty-element test,
									// so <EndTime/> matches no branch and leaves End and HasEnd as
									// they were.
									if (localName == "EndTime" && !reader.IsEmptyElement)
									{
										reader.Read();
										string value = reader.Value;
										reminder.End = Convert.ToDateTime(value);
										reminder.HasEnd = true;
									}
								}
								else
								{
									if (!reader.IsEmptyElement)
									{
										reader.Read();
										string value2 = reader.Value;
										// Read moves onto the text child before Value is taken;
										// Convert.ToDateTime parses it with the current culture
										// and throws FormatException on text it cannot parse,
										// leaving HasStart unset.
										reminder.Start = Convert.ToDateTime(value2);
										reminder.HasStart = true;
									}
								}
							}
							else
							{
								if (!reader.IsEmptyElement)
								{
									reader.Read();
									string value3 = reader.Value;
									// Location and ReminderText are stored as raw strings with no
									// flag; an empty element leaves Name or Id unchanged.
									reminder.Name = value3;
								}
							}
						}
						else
						{
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value4 = reader.Value;
								reminder.Id = value4;
							}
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
