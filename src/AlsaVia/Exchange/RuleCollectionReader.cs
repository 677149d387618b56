/*
 * Fills a CalendarAvailability from a rules element. A Rule child is read into Calendar by the
 * RuleParser registered under "Rule". Any other element or attribute node goes to the
 * SharedItemPropertiesReader fetched at construction.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RuleCollectionReader : ElementReader<CalendarAvailability>
	{
		private SharedItemPropertiesReader sharedItemPropertiesReader;

		private RuleParser ruleParser;

		public RuleCollectionReader(string name) : base(name)
		{
			this.sharedItemPropertiesReader = SharedItemPropertiesReader.GetOrCreate(null);
		}

		public static RuleCollectionReader GetOrCreate(string name)
		{
			RuleCollectionReader instance = ElementObjectRegistry.FindElement<RuleCollectionReader>(name);
			if (instance == null)
			{
				instance = new RuleCollectionReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, CalendarAvailability availability)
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
					if (localName == "Rule")
					{
						this.ruleParser = RuleParser.GetOrCreate("Rule");
						// Each Rule replaces Calendar, so with several Rule children only the last
						// one read is kept.
						availability.Calendar = this.ruleParser.CreateAndRead(xmlReader.ReadSubtree());
						base.SkipAttributesOfElement(xmlReader, "Rule");
					}
					else
					{
						// ReadSharedProperties only advances this same XmlReader and assigns
						// nothing to availability.
						this.sharedItemPropertiesReader.ReadSharedProperties(xmlReader, availability);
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
