/*
 * Reads a ResolveNamesRequest by switching on each element's local name. ParentFolderIds collects
 * DistinguishedFolderId and FolderId children into one array stored in ItemShape.
 * ReturnFullContactData, SearchScope and ContactDataShape are read from the node's content, and
 * UnresolvedEntry takes the text of its first child. Unmatched names go to the shared common
 * reader.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class ContactQueryReader : ElementReader<ResolveNamesRequest>
	{
		public ContactQueryReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static ContactQueryReader GetCached(string elementName)
		{
			ContactQueryReader instance = ElementObjectRegistry.FindElement<ContactQueryReader>(elementName);
			if (instance == null)
			{
				instance = new ContactQueryReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, ResolveNamesRequest request)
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
					case "ParentFolderIds":
					{
						XmlReader subtree = reader.ReadSubtree();
						// Both folder id kinds go into this one list in document order. For
						// example, a DistinguishedFolderId followed by a FolderId gives a
						// two-element array with the distinguished id first.
						List<FolderIdentity> list = new List<FolderIdentity>();
						while (this.HasMoreContent(subtree))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string childName = subtree.LocalName;
								if (childName == "DistinguishedFolderId")
								{
									this.distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate("DistinguishedFolderId");
									list.Add(this.distinguishedFolderIdParser.CreateAndRead(subtree.ReadSubtree()));
									this.SkipAttributesOfElement(reader, "DistinguishedFolderId");
								}
								else if (childName == "FolderId")
								{
									this.folderIdParser = FolderIdParser.GetOrCreate("FolderId");
									list.Add(this.folderIdParser.CreateAndRead(subtree.ReadSubtree()));
									this.SkipAttributesOfElement(reader, "FolderId");
								}
							}
							this.AdvanceReader(subtree);
						}
						request.ItemShape = list.ToArray();
						break;
					}
					case "ReturnFullContactData":
						request.ReturnFullContactData = reader.ReadContentAsBoolean();
						break;
					case "SearchScope":
					{
						string s = reader.ReadContentAsString();
						request.SearchScope = ResolveNamesSearchScopeTypeParser.Parse(s);
						break;
					}
					case "ContactDataShape":
					{
						string s2 = reader.ReadContentAsString();
						request.ShapeNames = DefaultShapeNamesTypeParser.ParseDefaultShapeNamesType(s2);
						// ReturnResolutionCount is set to true whenever ContactDataShape is
						// present, regardless of which shape value was parsed.
						request.ReturnResolutionCount = true;
						break;
					}
					case "UnresolvedEntry":
						// A self-closing element such as <UnresolvedEntry/> has no child node, so
						// UnresolvedName keeps its previous value. Otherwise one Read moves onto
						// the first child and its Value is taken.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.UnresolvedName = reader.Value;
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
		/// Used for any element name the switch does not handle.
		/// </summary>
		private ReaderBase commonReader;
		private DistinguishedFolderIdParser distinguishedFolderIdParser;
		private FolderIdParser folderIdParser;
	}
}
