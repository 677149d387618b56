/*
 * Fills a ReminderAction from a reminder element. ActionType text is parsed by
 * ReminderActionTypeParser, an ItemId child is read into Owner by the registered ItemIdReader, and
 * NewReminderTime text is stored unparsed in Text. Children with other names fall through every
 * branch and are left to the loop's advance.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ReminderActionReader : ElementReader<ReminderAction>
	{
		/// <summary>
		/// Reassigned from the registry on each ItemId node.
		/// </summary>
		private ItemIdReader itemIdReader;

		public ReminderActionReader(string name) : base(name)
		{
		}

		public static ReminderActionReader GetOrCreate(string name)
		{
			ReminderActionReader instance = ElementObjectRegistry.FindElement<ReminderActionReader>(name);
			if (instance == null)
			{
				instance = new ReminderActionReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, ReminderAction action)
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
					if (!(localName == "ActionType"))
					{
						if (!(localName == "ItemId"))
						{
							// NewReminderTime is kept as a string, so no date format is checked
							// here. An empty element leaves Text as it was.
							if (localName == "NewReminderTime" && !xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								action.Text = value;
							}
						}
						else
						{
							this.itemIdReader = ItemIdReader.GetInstance("ItemId");
							action.Owner = this.itemIdReader.CreateAndRead(xmlReader.ReadSubtree());
							base.SkipAttributesOfElement(xmlReader, "ItemId");
						}
					}
					else if (!xmlReader.IsEmptyElement)
					{
						xmlReader.Read();
						string value2 = xmlReader.Value;
						action.ActionType = ReminderActionTypeParser.ParseReminderActionType(value2);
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
