/*
 * Reads an element into a CompareFilter, using the same five folder readers as
 * AppendToFolderFieldReader but checking them in a different order. The matched child's subtree is
 * parsed into target.Value, and a later folder child overwrites an earlier one. Unmatched nodes go
 * to the FolderBaseReader with the same target, and this reader's own instance is cached in
 * ElementObjectRegistry under its local name.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SetFolderFieldReader : ElementReader <CompareFilter>
	{
		/// <summary>
		/// Set once in the constructor. The five folder reader fields are refetched every time
		/// their case runs.
		/// </summary>
		private FolderBaseReader folderBaseReader;
		private FolderPermissionReader folderPermissionReader;
		private FolderInfoReader folderInfoReader;
		private CalendarFolderReader calendarFolderReader;
		private SharingInfoReader sharingInfoReader;
		private SearchFolderReader searchFolderReader;

		public SetFolderFieldReader (string localName) : base(localName)
		{
			// Same null-name FolderBaseReader lookup as the append and delete readers.
			this.folderBaseReader = FolderBaseReader.GetCachedFolderBaseReader (null);
		}
		
		public static SetFolderFieldReader GetCachedSetFolderFieldReader (string localName)
		{
			SetFolderFieldReader instance = ElementObjectRegistry.FindElement<SetFolderFieldReader>(localName);
			if (instance == null) {
				instance = new SetFolderFieldReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader xmlReader, CompareFilter target)
		{
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					switch (xmlReader.LocalName) {
						case "Folder":
							this.folderPermissionReader = FolderPermissionReader.GetOrCreate ("Folder");
							// The subtree keeps the folder reader inside this child.
							// SkipAttributesOfElement is then called with the same name.
							target.Value = this.folderPermissionReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "Folder");
							break;
						case "TasksFolder":
							this.folderInfoReader = FolderInfoReader.GetOrCreate ("TasksFolder");
							target.Value = this.folderInfoReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "TasksFolder");
							break;
						case "CalendarFolder":
							this.calendarFolderReader = CalendarFolderReader.GetOrCreate ("CalendarFolder");
							target.Value = this.calendarFolderReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "CalendarFolder");
							break;
						case "ContactsFolder":
							this.sharingInfoReader = SharingInfoReader.GetOrCreate ("ContactsFolder");
							target.Value = this.sharingInfoReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "ContactsFolder");
							break;
						case "SearchFolder":
							this.searchFolderReader = SearchFolderReader.GetOrCreate ("SearchFolder");
							target.Value = this.searchFolderReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "SearchFolder");
							break;
						default:
							// The base reader fills the shared filter fields on this same
							// CompareFilter.
							this.folderBaseReader.ReadContent (xmlReader, target);
							break;
					}
				}
				// Advances only when an element name is set, and continues while CanReadElement
				// allows.
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
