/*
 * Fills a ScheduleAvailability from a rule element. A Rule child is parsed into Schedule by the
 * RuleParser registered under "Rule". All other element or attribute nodes are handed to the
 * SharedItemPropertiesReader fetched when the instance is built.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RuleItemReader : ElementReader<ScheduleAvailability>
	{
		private SharedItemPropertiesReader sharedItemPropertiesReader;

		/// <summary>
		/// Taken from the registry on each Rule node rather than in the constructor.
		/// </summary>
		private RuleParser ruleParser;

		public RuleItemReader(string name) : base(name)
		{
			this.sharedItemPropertiesReader = SharedItemPropertiesReader.GetOrCreate(null);
		}

		public static RuleItemReader GetOrCreate(string name)
		{
			RuleItemReader instance = ElementObjectRegistry.FindElement<RuleItemReader>(name);
			if (instance == null)
			{
				instance = new RuleItemReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, ScheduleAvailability availability)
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
						// A later Rule overwrites Schedule, so the last one read is kept. An
						// element without a Rule child leaves Schedule unchanged.
						availability.Schedule = this.ruleParser.CreateAndRead(xmlReader.ReadSubtree());
						base.SkipAttributesOfElement(xmlReader, "Rule");
					}
					else
					{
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
