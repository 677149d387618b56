/*
 * Fills a TimedAction from a deleted-occurrence state element. OccurrenceDate text becomes
 * Timestamp, IsOccurrencePresent text becomes IsScheduled, and any other element or attribute node
 * is passed to the SharedPropertiesReader fetched at construction. Value children are read only
 * when the element is not empty, so an empty one leaves the action unchanged.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DeletedOccurrenceStateReader : ElementReader<TimedAction>
	{
		private SharedPropertiesReader sharedPropertiesReader;

		public DeletedOccurrenceStateReader(string name) : base(name)
		{
			this.sharedPropertiesReader = SharedPropertiesReader.GetOrCreate(null);
		}

		public static DeletedOccurrenceStateReader GetOrCreate(string name)
		{
			DeletedOccurrenceStateReader instance = ElementObjectRegistry.FindElement<DeletedOccurrenceStateReader>(name);
			if (instance == null)
			{
				instance = new DeletedOccurrenceStateReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, TimedAction action)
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
					if (!(localName == "OccurrenceDate"))
					{
						if (localName == "IsOccurrencePresent")
						{
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								// Convert.ToBoolean accepts only "True" or "False", in any letter
								// case, and throws FormatException otherwise. IsRecurring is set
								// to true only after that parse succeeds.
								action.IsScheduled = Convert.ToBoolean(value);
								action.IsRecurring = true;
							}
						}
						else
						{
							this.sharedPropertiesReader.ReadContent(xmlReader, action);
						}
					}
					else
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value2 = xmlReader.Value;
							// Convert.ToDateTime parses the text with the current culture's date
							// formats.
							action.Timestamp = Convert.ToDateTime(value2);
						}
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
