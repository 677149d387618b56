/*
 * Fills one Rule from an ImGroup element by matching each child's local name. DisplayName,
 * GroupType and SmtpAddress text go into RuleId, RuleName and Action. ExchangeStoreId is read by
 * ItemIdReader into Sender, each ItemId under MemberCorrelationKey becomes one entry of
 * Recipients, and ExtendedProperties becomes Conditions through ExtendedPropertiesReader. Children
 * with other names change nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ImGroupReader : ElementReader<Rule>
	{
		private ItemIdReader itemIdReader;

		private ExtendedPropertiesReader extendedPropertiesReader;

		public ImGroupReader(string name) : base(name)
		{
		}

		public static ImGroupReader GetOrCreate(string name)
		{
			ImGroupReader instance = ElementObjectRegistry.FindElement<ImGroupReader>(name);
			if (instance == null)
			{
				instance = new ImGroupReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, Rule rule)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string empty;
					if ((empty = xmlReader.LocalName) != null)
					{
						if (empty == "DisplayName")
						{
							// An empty element such as <DisplayName/> has no text node, so it is
							// skipped and RuleId keeps its earlier value. Otherwise Read steps
							// onto the text and its Value is stored.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								rule.RuleId = value;
							}
						}
						else if (empty == "GroupType")
						{
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								rule.RuleName = value;
							}
						}
						else if (empty == "ExchangeStoreId")
						{
							// One itemIdReader field serves two registry names, ExchangeStoreId
							// here and ItemId below, and holds whichever was fetched last.
							itemIdReader = ItemIdReader.GetInstance("ExchangeStoreId");
							rule.Sender = itemIdReader.CreateAndRead(xmlReader.ReadSubtree());
							base.SkipAttributesOfElement(xmlReader, "ExchangeStoreId");
						}
						else if (empty == "MemberCorrelationKey")
						{
							XmlReader reader = xmlReader.ReadSubtree();
							// Recipients is rebuilt for each MemberCorrelationKey element, so with
							// two of them only the second list remains. An element with no ItemId
							// children gives an empty array.
							List<EmailAddress> list = new List<EmailAddress>();
							while (base.HasMoreContent(reader))
							{
								if (xmlReader.NodeType == XmlNodeType.Element)
								{
									string childName;
									if ((childName = reader.LocalName) != null && childName == "ItemId")
									{
										itemIdReader = ItemIdReader.GetInstance("ItemId");
										list.Add(itemIdReader.CreateAndRead(reader.ReadSubtree()));
										base.SkipAttributesOfElement(xmlReader, "ItemId");
									}
								}
								base.AdvanceReader(reader);
							}
							rule.Recipients = list.ToArray();
						}
						else if (empty == "ExtendedProperties")
						{
							extendedPropertiesReader = ExtendedPropertiesReader.GetOrCreate("ExtendedProperties");
							rule.Conditions = extendedPropertiesReader.CreateAndRead(xmlReader.ReadSubtree());
							base.SkipAttributesOfElement(xmlReader, "ExtendedProperties");
						}
						else if (empty == "SmtpAddress")
						{
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								rule.Action = value;
							}
						}
					}
				}
				if (!HasElementName)
				{
					continue;
				}
				base.AdvanceReader(xmlReader);
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
