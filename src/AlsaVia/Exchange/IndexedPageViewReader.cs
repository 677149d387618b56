/*
 * Reads a FindConversationsRequest by switching on each sibling element's local name and handing
 * that element's subtree to a matching reader or parser. Both page view kinds fill ParentFolder,
 * SortOrder collects FieldOrder children into SearchScope, ParentFolderId fills FolderId,
 * QueryString fills Paging and ConversationShape fills ConversationShape. MailboxScope, Traversal
 * and ViewFilter are parsed from text, and each also sets a boolean flag. Names not listed go to
 * the shared common reader, and GetCached keeps one instance per element name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class IndexedPageViewReader : ElementReader<FindConversationsRequest>
	{
		public IndexedPageViewReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static IndexedPageViewReader GetCached(string elementName)
		{
			IndexedPageViewReader instance = ElementObjectRegistry.FindElement<IndexedPageViewReader>(elementName);
			if (instance == null)
			{
				instance = new IndexedPageViewReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, FindConversationsRequest request)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
					// IndexedPageItemView and SeekToConditionPageItemView write the same
					// ParentFolder property, so when both appear the one later in the document
					// wins.
					case "IndexedPageItemView":
						this.offsetReader = OffsetReader.GetOrCreate("IndexedPageItemView");
						request.ParentFolder = this.offsetReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "IndexedPageItemView");
						break;
					case "SeekToConditionPageItemView":
						this.conditionReader = ConditionBasePointReader.GetOrCreate("SeekToConditionPageItemView");
						request.ParentFolder = this.conditionReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "SeekToConditionPageItemView");
						break;
					case "SortOrder":
					{
						XmlReader subtree = reader.ReadSubtree();
						// Each FieldOrder child adds one entry in document order, so two
						// FieldOrder children give a two-entry SearchScope with the first-listed
						// field first.
						List<SortOrder> list = new List<SortOrder>();
						while (this.HasMoreContent(subtree))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string childName = subtree.LocalName;
								if (childName == "FieldOrder")
								{
									this.fieldOrderParser = FieldOrderParser.GetOrCreate("FieldOrder");
									list.Add(this.fieldOrderParser.CreateAndRead(subtree.ReadSubtree()));
									this.SkipAttributesOfElement(reader, "FieldOrder");
								}
							}
							this.AdvanceReader(subtree);
						}
						request.SearchScope = list.ToArray();
						break;
					}
					case "ParentFolderId":
						this.folderTargetReader = FolderTargetReader.GetCached("ParentFolderId");
						request.FolderId = this.folderTargetReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "ParentFolderId");
						break;
					case "MailboxScope":
						// IncludeHidden is set only when MailboxScope has content; a self-closing
						// MailboxScope leaves both SearchLocation and IncludeHidden untouched.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string s = reader.Value;
							request.SearchLocation = MailboxSearchLocationTypeParser.ParseMailboxSearchLocationType(s);
							request.IncludeHidden = true;
						}
						break;
					case "QueryString":
						this.searchOptionsParser = SearchOptionsParser.GetOrCreate("QueryString");
						request.Paging = this.searchOptionsParser.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "QueryString");
						break;
					case "ConversationShape":
						this.shapeParser = ItemShapeRequestParser.GetOrCreate("ConversationShape");
						request.ConversationShape = this.shapeParser.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "ConversationShape");
						break;
					case "Traversal":
					{
						string traversal = reader.ReadContentAsString();
						request.Traversal = ConversationQueryTraversalTypeParser.Parse(traversal);
						// IncludeArchive becomes true whenever Traversal is present, whatever
						// traversal value was parsed.
						request.IncludeArchive = true;
						break;
					}
					case "ViewFilter":
					{
						string filter = reader.ReadContentAsString();
						request.Filter = ViewFilterTypeParser.Parse(filter);
						// IncludeDuplicates likewise becomes true whenever ViewFilter is present.
						request.IncludeDuplicates = true;
						break;
					}
					default:
						this.commonReader.ReadCommonElement(reader, request);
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
		private ReaderBase commonReader;
		/// <summary>
		/// Child readers are fetched by name each time their element is met and stored in these
		/// fields, so each field holds the one used for the latest such element.
		/// </summary>
		private OffsetReader offsetReader;
		private ConditionBasePointReader conditionReader;
		private FieldOrderParser fieldOrderParser;
		private FolderTargetReader folderTargetReader;
		private SearchOptionsParser searchOptionsParser;
		private ItemShapeRequestParser shapeParser;
	}
}
