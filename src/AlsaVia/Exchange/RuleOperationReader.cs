/*
 * Fills a NoteAvailability from a rule operation element. RuleId text is copied into Note. Every
 * other element or attribute node is passed to the SharedItemPropertiesReader fetched at
 * construction, which advances the same reader.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RuleOperationReader : ElementReader<NoteAvailability>
	{
		private SharedItemPropertiesReader sharedItemPropertiesReader;

		public RuleOperationReader(string name) : base(name)
		{
			// Looked up under a null name once per instance.
			this.sharedItemPropertiesReader = SharedItemPropertiesReader.GetOrCreate(null);
		}

		public static RuleOperationReader GetOrCreate(string name)
		{
			RuleOperationReader instance = ElementObjectRegistry.FindElement<RuleOperationReader>(name);
			if (instance == null)
			{
				instance = new RuleOperationReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, NoteAvailability availability)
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
					if (localName == "RuleId")
					{
						// For <RuleId/>, Read would move past the element, so an empty RuleId
						// leaves Note unchanged. For <RuleId>r1</RuleId>, Note becomes "r1".
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							availability.Note = value;
						}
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
