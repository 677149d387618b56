/*
 * Fills a RuleDefinition from one element by matching child names. Id and DisplayName texts are
 * stored as strings, IsWritable, IsQuickContact and IsHidden texts are converted to booleans, and
 * SourceId and FolderId children are parsed by the registered ItemIdReader and FolderIdParser. No
 * property is written for a name that has no case.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class FolderParser : ElementReader<RuleDefinition>
	{
		private ItemIdReader itemIdReader;

		private FolderIdParser folderIdParser;

		public FolderParser(string elementName) : base(elementName)
		{
		}

		public static FolderParser GetOrCreate(string elementName)
		{
			FolderParser parser = ElementObjectRegistry.FindElement<FolderParser>(elementName);
			if (parser == null)
			{
				parser = new FolderParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, RuleDefinition rule)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					switch (localName)
					{
					case "Id":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string id = reader.Value;
							rule.RuleId = id;
						}
						break;
					case "SourceId":
						this.itemIdReader = ItemIdReader.GetInstance("SourceId");
						rule.Sender = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "SourceId");
						break;
					case "DisplayName":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string displayName = reader.Value;
							rule.Action = displayName;
						}
						break;
					case "IsWritable":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string value = reader.Value;
							// Convert.ToBoolean accepts "true" or "false" in any letter case, with
							// surrounding white space, and throws FormatException for anything
							// else, such as "1"; if it throws, StopProcessing is not set.
							rule.IsEnabled = Convert.ToBoolean(value);
							rule.StopProcessing = true;
						}
						break;
					case "IsQuickContact":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string value2 = reader.Value;
							rule.MarkAsRead = Convert.ToBoolean(value2);
							// As in the other boolean cases, the second property is set to true
							// only after the text has converted, so a self-closing element changes
							// neither property.
							rule.MoveToFolder = true;
						}
						break;
					case "IsHidden":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string value3 = reader.Value;
							rule.Delete = Convert.ToBoolean(value3);
							rule.Forward = true;
						}
						break;
					case "FolderId":
						this.folderIdParser = FolderIdParser.GetOrCreate("FolderId");
						// The nested parser reads only the FolderId subtree through ReadSubtree,
						// and SkipAttributesOfElement then runs on the outer reader.
						rule.Alias = this.folderIdParser.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "FolderId");
						break;
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
