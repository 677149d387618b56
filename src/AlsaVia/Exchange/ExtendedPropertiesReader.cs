/*
 * Reads an ExtendedProperties element into a RuleConditionList. Each ExtendedProperty child is
 * turned into a RuleCondition by ExtendedPropertyReader and added after any conditions the list
 * already holds. Other children are passed over, and the collected list is stored back as a new
 * array once the loop ends.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ExtendedPropertiesReader : ElementReader<RuleConditionList>
	{
		private ExtendedPropertyReader propertyReader;

		public ExtendedPropertiesReader(string name) : base(name)
		{
		}

		public static ExtendedPropertiesReader GetOrCreate(string name)
		{
			ExtendedPropertiesReader instance = ElementObjectRegistry.FindElement<ExtendedPropertiesReader>(name);
			if (instance == null)
			{
				instance = new ExtendedPropertiesReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, RuleConditionList conditionList)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			// Existing conditions are copied first, so reading again adds to them rather than
			// replacing them; a null Conditions array starts from an empty list.
			List<RuleCondition> list;
			if (conditionList.Conditions == null)
			{
				list = new List<RuleCondition>();
			}
			else
			{
				list = new List<RuleCondition>(conditionList.Conditions);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string localName;
					if ((localName = xmlReader.LocalName) != null && localName == "ExtendedProperty")
					{
						propertyReader = ExtendedPropertyReader.GetOrCreate("ExtendedProperty");
						list.Add(propertyReader.CreateAndRead(xmlReader.ReadSubtree()));
						base.SkipAttributesOfElement(xmlReader, "ExtendedProperty");
					}
				}
				if (!HasElementName)
				{
					continue;
				}
				base.AdvanceReader(xmlReader);
			}
			while (base.CanReadElement(xmlReader));
			// This assignment runs even when no ExtendedProperty child appeared, so a null
			// Conditions becomes an empty array.
			conditionList.Conditions = list.ToArray();
		}
	}
}
