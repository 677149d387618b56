/*
 * Fills a GetRemindersRequest from XML. BeginTime and EndTime are converted to DateTime, MaxItems
 * to int, and ReminderType through its parser. Each value is paired with a flag set to true, so a
 * supplied value can be told apart from a default. Unknown elements go to the shared ReaderBase.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class GetRemindersRequestReader : ElementReader<GetRemindersRequest>
	{
		private ReaderBase baseReader;

		public GetRemindersRequestReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		public static GetRemindersRequestReader GetOrCreate(string elementName)
		{
			GetRemindersRequestReader reader = ElementObjectRegistry.FindElement<GetRemindersRequestReader>(elementName);
			if (reader == null)
			{
				reader = new GetRemindersRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, GetRemindersRequest request)
		{
			if (ReadUntilElement(reader))
			{
				AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
					case "BeginTime":
						// A self-closing <BeginTime/> leaves StartDate and IncludeStart unchanged.
						// An open and close tag with no text makes Read land on the end tag, whose
						// empty Value makes Convert.ToDateTime throw FormatException.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.StartDate = Convert.ToDateTime(reader.Value);
							request.IncludeStart = true;
						}
						break;
					case "EndTime":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.EndDate = Convert.ToDateTime(reader.Value);
							request.IncludeEnd = true;
						}
						break;
					case "MaxItems":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// Convert.ToInt32 parses the text with the current culture: "25" gives
							// 25, "" throws FormatException, and anything above 2147483647 throws
							// OverflowException. Reading MaxItems also sets IncludeCompleted to
							// true.
							request.MaxItems = Convert.ToInt32(reader.Value);
							request.IncludeCompleted = true;
						}
						break;
					case "ReminderType":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// ReminderType is set only after the parser returns, so
							// IncludeRecurring stays unchanged if Parse throws.
							request.ReminderType = GetRemindersTypeReminderTypeParser.Parse(reader.Value);
							request.IncludeRecurring = true;
						}
						break;
					default:
						baseReader.ReadCommonElement(reader, request);
						break;
					}
				}
				if (HasElementName)
				{
					AdvanceReader(reader);
				}
			}
			while (CanReadElement(reader));
		}
	}
}
