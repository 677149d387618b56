/*
 * Reads a rename element into a TextRange. InitialName becomes target.From and FinalName becomes
 * target.To, both read as strings. Any other node is passed to MaxEntriesReturnedReader, which can
 * set the range's Offset and IsInclusive.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RenameFolderReader : ElementReader <TextRange>
	{
		private MaxEntriesReturnedReader maxEntriesReturnedReader;

		public RenameFolderReader (string localName) : base (localName)
		{
			// The MaxEntriesReturnedReader is fetched once, under a null name.
			this.maxEntriesReturnedReader = MaxEntriesReturnedReader.GetCachedMaxEntriesReturnedReader (null);
		}
		
		public static RenameFolderReader GetCachedRenameFolderReader (string localName)
		{
			RenameFolderReader instance = ElementObjectRegistry.FindElement<RenameFolderReader>(localName);
			if (instance == null) {
				instance = new RenameFolderReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader xmlReader, TextRange target)
		{
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					switch (xmlReader.LocalName) {
						// A second InitialName or FinalName node replaces the value read earlier.
						case "InitialName" : target.From = xmlReader.ReadContentAsString (); break;
						case "FinalName" : target.To = xmlReader.ReadContentAsString (); break;
						default:
							// The TextRange is passed on as a RangeBase, so only a
							// MaxEntriesReturned node changes it there.
							this.maxEntriesReturnedReader.ReadMaxEntries (xmlReader, target);
							break;
					}
				}
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
