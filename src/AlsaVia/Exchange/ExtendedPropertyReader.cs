/*
 * Fills one RuleCondition from an ExtendedProperty element. An ExtendedFieldURI child becomes the
 * condition's Property through PropertyIdentifierReader, and either a Values child, read by
 * ValueListReader, or the text of a single Value child becomes its Value. Nested readers get a
 * subtree reader over their child rather than the outer reader.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ExtendedPropertyReader : ElementReader<RuleCondition>
	{
		private PropertyIdentifierReader identifierReader;

		private ValueListReader valueListReader;

		public ExtendedPropertyReader(string name) : base(name)
		{
		}

		public static ExtendedPropertyReader GetOrCreate(string name)
		{
			ExtendedPropertyReader instance = ElementObjectRegistry.FindElement<ExtendedPropertyReader>(name);
			if (instance == null)
			{
				instance = new ExtendedPropertyReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, RuleCondition condition)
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
						if (empty == "ExtendedFieldURI")
						{
							identifierReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
							condition.Property = identifierReader.CreateAndRead(xmlReader.ReadSubtree());
							base.SkipAttributesOfElement(xmlReader, "ExtendedFieldURI");
						}
						else if (empty == "Values")
						{
							valueListReader = ValueListReader.GetInstance("Values");
							// Values and Value both write condition.Value, so whichever of them
							// comes later in the element wins.
							condition.Value = valueListReader.CreateAndRead(xmlReader.ReadSubtree());
							base.SkipAttributesOfElement(xmlReader, "Values");
						}
						else if (empty == "Value" && !xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							condition.Value = value;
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
