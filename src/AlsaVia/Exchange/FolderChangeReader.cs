/*
 * Reads a folder change element into a FilterSpec, made of the folder it targets and the list of
 * updates. FolderId and DistinguishedFolderId both write target.Folder, so whichever of them comes
 * last wins. Updates is read as a subtree: its DeleteFolderField, AppendToFolderField and
 * SetFolderField children are each parsed by their cached reader and collected in document order
 * into target.Filters. Other children are ignored, because the switch has no default branch.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class FolderChangeReader : ElementReader <FilterSpec>
	{
		/// <summary>
		/// Each of these fields is refetched from its factory when its element is met, so each
		/// stays null until then.
		/// </summary>
		private FolderIdParser folderIdParser;
		private DistinguishedFolderIdParser distinguishedFolderIdParser;
		private DeleteFolderFieldReader deleteFolderFieldReader;
		private AppendToFolderFieldReader appendToFolderFieldReader;
		private SetFolderFieldReader setFolderFieldReader;

		public FolderChangeReader (string localName) : base(localName)
		{
		}
		
		public static FolderChangeReader GetCachedFolderChangeReader (string localName)
		{
			FolderChangeReader instance = ElementObjectRegistry.FindElement<FolderChangeReader>(localName);
			if (instance == null) {
				instance = new FolderChangeReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader xmlReader, FilterSpec target)
		{
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					switch (xmlReader.LocalName) {
						case "FolderId":
							this.folderIdParser = FolderIdParser.GetOrCreate ("FolderId");
							target.Folder = this.folderIdParser.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "FolderId");
							break;
						case "DistinguishedFolderId":
							this.distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate ("DistinguishedFolderId");
							target.Folder = this.distinguishedFolderIdParser.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "DistinguishedFolderId");
							break;
						case "Updates":
							{
								// Limited to the Updates element, so the inner loop does not run
								// into the siblings that follow it.
								XmlReader subtree = xmlReader.ReadSubtree ();
								// Every update reader's result is added to this one list, so
								// delete, append and set updates keep their relative order.
								List<FilterBase2> updates = new List<FilterBase2> ();
								// Runs until HasMoreContent reports that the subtree is finished.
								// The AdvanceReader call at the bottom steps past each child,
								// whether or not it was recognised.
								while (this.HasMoreContent (subtree)) {
									if (xmlReader.NodeType == XmlNodeType.Element) {
										switch (subtree.LocalName) {
											case "DeleteFolderField":
												this.deleteFolderFieldReader = DeleteFolderFieldReader.GetCachedDeleteFolderFieldReader ("DeleteFolderField");
												updates.Add (this.deleteFolderFieldReader.CreateAndRead (subtree.ReadSubtree ()));
												this.SkipAttributesOfElement (xmlReader, "DeleteFolderField");
												break;
											case "AppendToFolderField":
												this.appendToFolderFieldReader = AppendToFolderFieldReader.GetCachedAppendToFolderFieldReader ("AppendToFolderField");
												updates.Add (this.appendToFolderFieldReader.CreateAndRead (subtree.ReadSubtree ()));
												this.SkipAttributesOfElement (xmlReader, "AppendToFolderField");
												break;
											case "SetFolderField":
												this.setFolderFieldReader = SetFolderFieldReader.GetCachedSetFolderFieldReader ("SetFolderField");
												updates.Add (this.setFolderFieldReader.CreateAndRead (subtree.ReadSubtree ()));
												this.SkipAttributesOfElement (xmlReader, "SetFolderField");
												break;
										}
									}
									this.AdvanceReader (subtree);
								}
								// An Updates element with no recognised children still assigns an
								// empty array.
								target.Filters = updates.ToArray ();
							}
							break;
					}
				}
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
