/*
 * Fills SuggestionOptions from a suggestion settings element by switching on each child's local
 * name. Most numeric, date and quality children set one value property and also set a paired
 * boolean to true. DetailedSuggestionsWindow is read into Window through a DurationReader, and
 * GlobalObjectId text is stored in Location with no paired flag. Unknown names match no case and
 * are passed over.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SuggestionSettingsReader : ElementReader<SuggestionOptions>
	{
		private DurationReader durationReader;

		public SuggestionSettingsReader(string name) : base(name)
		{
		}

		public static SuggestionSettingsReader GetOrCreate(string name)
		{
			SuggestionSettingsReader instance = ElementObjectRegistry.FindElement<SuggestionSettingsReader>(name);
			if (instance == null)
			{
				instance = new SuggestionSettingsReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, SuggestionOptions options)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string localName = xmlReader.LocalName;
					string value;
					string value2;
					string value3;
					string value4;
					string value5;
					string value6;
					string value7;
					switch (localName)
					{
					case "GoodThreshold":
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							value = xmlReader.Value;
							// For <GoodThreshold>25</GoodThreshold>, MinCount becomes 25 and
							// IncludeWeekends becomes true, while an empty <GoodThreshold/>
							// changes neither. Convert.ToInt32 throws FormatException on
							// non-numeric text and OverflowException beyond the Int32 range, which
							// leaves the flag unset.
							options.MinCount = Convert.ToInt32(value);
							options.IncludeWeekends = true;
						}
						break;
					case "MaximumResultsByDay":
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							value2 = xmlReader.Value;
							options.MaxCount = Convert.ToInt32(value2);
							options.AllowOverlap = true;
						}
						break;
					case "MaximumNonWorkHourResultsByDay":
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							value3 = xmlReader.Value;
							options.Duration = Convert.ToInt32(value3);
							options.IncludeTentative = true;
						}
						break;
					case "MeetingDurationInMinutes":
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							value4 = xmlReader.Value;
							options.Buffer = Convert.ToInt32(value4);
							options.IncludeOutOfOffice = true;
						}
						break;
					case "MinimumSuggestionQuality":
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							value5 = xmlReader.Value;
							// Parsed by SuggestionQualityParser; UseRange is set only after that
							// call returns.
							options.Quality = SuggestionQualityParser.ParseSuggestionQuality(value5);
							options.UseRange = true;
						}
						break;
					case "DetailedSuggestionsWindow":
						// This reader is obtained through DurationReader.Create rather than
						// GetOrCreate and is kept in the field.
						this.durationReader = DurationReader.Create("DetailedSuggestionsWindow");
						options.Window = this.durationReader.CreateAndRead(xmlReader.ReadSubtree());
						base.SkipAttributesOfElement(xmlReader, "DetailedSuggestionsWindow");
						break;
					case "CurrentMeetingTime":
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							value6 = xmlReader.Value;
							// Convert.ToDateTime parses with the current culture; Refresh is set
							// only if that succeeds.
							options.Start = Convert.ToDateTime(value6);
							options.Refresh = true;
						}
						break;
					case "GlobalObjectId":
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							value7 = xmlReader.Value;
							options.Location = value7;
						}
						break;
					}
				}
				if (base.HasElementName)
				{
					base.AdvanceReader(xmlReader);
				}
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
