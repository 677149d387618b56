/*
 * Reads a FindInsightsRequest by switching on each sibling element's local name. PersonaShape
 * fills Paging, IndexedPageItemView fills Filter, Restriction fills StartFolder and
 * AggregationRestriction fills EndFolder. SortOrder collects FieldOrder children into SearchScope,
 * ParentFolderId fills FolderId and QueryString supplies Query as text. Other names go to the
 * common reader, and GetCached keeps one instance per element name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class PersonaViewReader : ElementReader<FindInsightsRequest>
	{
		public PersonaViewReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static PersonaViewReader GetCached(string elementName)
		{
			PersonaViewReader instance = ElementObjectRegistry.FindElement<PersonaViewReader>(elementName);
			if (instance == null)
			{
				instance = new PersonaViewReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, FindInsightsRequest request)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			// This do-while examines the current node once before CanReadElement is first
			// consulted.
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
					case "PersonaShape":
						this.itemShapeParser = ItemShapeParser.GetOrCreate("PersonaShape");
						request.Paging = this.itemShapeParser.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "PersonaShape");
						break;
					case "IndexedPageItemView":
						this.offsetReader = OffsetReader.GetOrCreate("IndexedPageItemView");
						request.Filter = this.offsetReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "IndexedPageItemView");
						break;
					case "Restriction":
						// Restriction and AggregationRestriction share the restrictionReader field
						// but fetch the reader under their own element names, so the field holds
						// whichever was read last.
						this.restrictionReader = RestrictionReader.GetOrCreate("Restriction");
						request.StartFolder = this.restrictionReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "Restriction");
						break;
					case "AggregationRestriction":
						this.restrictionReader = RestrictionReader.GetOrCreate("AggregationRestriction");
						request.EndFolder = this.restrictionReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "AggregationRestriction");
						break;
					case "SortOrder":
					{
						XmlReader subtree = reader.ReadSubtree();
						// Sort entries are kept in document order. A SortOrder with no FieldOrder
						// children still sets SearchScope, to an empty array.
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
					case "QueryString":
						// Unlike the other cases here, QueryString is taken as raw text. A
						// self-closing element leaves Query unchanged; otherwise the first child's
						// Value is stored.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.Query = reader.Value;
						}
						break;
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
		/// <summary>
		/// Shared fallback for names outside the switch, fetched once in the constructor.
		/// </summary>
		private ReaderBase commonReader;
		private ItemShapeParser itemShapeParser;
		private OffsetReader offsetReader;
		private RestrictionReader restrictionReader;
		private FieldOrderParser fieldOrderParser;
		private FolderTargetReader folderTargetReader;
	}
}
