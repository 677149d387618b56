/*
 * Reads an element into an ExistsFilter2 by passing every element or attribute node it meets to
 * the FolderBaseReader with the same target. It has no name-specific cases of its own, and its own
 * instance is cached in ElementObjectRegistry under its local name.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DeleteFolderFieldReader : ElementReader <ExistsFilter2>
	{
		private FolderBaseReader folderBaseReader;

		public DeleteFolderFieldReader (string localName) : base(localName)
		{
			// Same null-name registry lookup that the other folder field readers use, made once
			// per instance.
			this.folderBaseReader = FolderBaseReader.GetCachedFolderBaseReader (null);
		}
		
		public static DeleteFolderFieldReader GetCachedDeleteFolderFieldReader (string localName)
		{
			DeleteFolderFieldReader instance = ElementObjectRegistry.FindElement<DeleteFolderFieldReader>(localName);
			if (instance == null) {
				instance = new DeleteFolderFieldReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader xmlReader, ExistsFilter2 target)
		{
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
					this.folderBaseReader.ReadContent (xmlReader, target);
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
