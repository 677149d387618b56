/*
 * Reads an element into a ContainsFilter2 by picking one of five folder readers from the child
 * element's local name. Each recognised child is passed to its reader as a subtree, and the object
 * that reader builds is stored in target.Value. Any other node goes to the FolderBaseReader with
 * the same target, which fills the fields shared by filter bases. This reader is itself cached in
 * ElementObjectRegistry under its local name.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AppendToFolderFieldReader : ElementReader <ContainsFilter2>
	{
		/// <summary>
		/// Fallback for children that no case claims. It is set once in the constructor, while the
		/// five folder reader fields are refetched from their factories each time their case runs.
		/// </summary>
		private FolderBaseReader folderBaseReader;
		private FolderInfoReader folderInfoReader;
		private FolderPermissionReader folderPermissionReader;
		private SearchFolderReader searchFolderReader;
		private CalendarFolderReader calendarFolderReader;
		private SharingInfoReader sharingInfoReader;

		public AppendToFolderFieldReader (string localName) : base(localName)
		{
			// Asks the registry for the FolderBaseReader under a null local name, which is the
			// same lookup DeleteFolderFieldReader and SetFolderFieldReader make.
			this.folderBaseReader = FolderBaseReader.GetCachedFolderBaseReader (null);
		}
		
		/// <summary>
		/// Returns the reader registered for localName and builds and registers a new one only when
		/// the lookup gives null, so later lookups with the same name can find it.
		/// </summary>
		public static AppendToFolderFieldReader GetCachedAppendToFolderFieldReader (string localName)
		{
			AppendToFolderFieldReader instance = ElementObjectRegistry.FindElement<AppendToFolderFieldReader>(localName);
			if (instance == null) {
				instance = new AppendToFolderFieldReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader xmlReader, ContainsFilter2 target)
		{
			// When ReadUntilElement returns true, one extra AdvanceReader step is taken before the
			// loop begins.
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				// Attribute nodes are let through along with elements, so an attribute whose local
				// name matches a case is dispatched the same way.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					switch (xmlReader.LocalName) {
						case "TasksFolder":
							this.folderInfoReader = FolderInfoReader.GetOrCreate ("TasksFolder");
							// Every case overwrites target.Value, so if several folder children
							// appear, the last one read is the one kept.
							target.Value = this.folderInfoReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "TasksFolder");
							break;
						case "Folder":
							this.folderPermissionReader = FolderPermissionReader.GetOrCreate ("Folder");
							target.Value = this.folderPermissionReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "Folder");
							break;
						case "SearchFolder":
							this.searchFolderReader = SearchFolderReader.GetOrCreate ("SearchFolder");
							target.Value = this.searchFolderReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "SearchFolder");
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
						default:
							// Unmatched names go to the base reader with this same target, which
							// it accepts as a FilterBase2.
							this.folderBaseReader.ReadContent (xmlReader, target);
							break;
					}
				}
				// Only a reader with an element name advances here. The loop then repeats while
				// CanReadElement allows.
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
