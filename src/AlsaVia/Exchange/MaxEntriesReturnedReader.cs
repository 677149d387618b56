/*
 * Reads a MaxEntriesReturned child into any RangeBase, setting Offset from the content and
 * IsInclusive to true. It derives from XmlElementObject rather than ElementReader, and it offers
 * ReadMaxEntries instead of ReadContent, so other readers call it directly, as RenameFolderReader
 * does.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MaxEntriesReturnedReader : XmlElementObject
	{
		public MaxEntriesReturnedReader (string localName) : base (localName)
		{
		}
		
		public static MaxEntriesReturnedReader GetCachedMaxEntriesReturnedReader (string localName)
		{
			MaxEntriesReturnedReader instance = ElementObjectRegistry.FindElement<MaxEntriesReturnedReader>(localName);
			if (instance == null) {
				instance = new MaxEntriesReturnedReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public void ReadMaxEntries (XmlReader xmlReader, RangeBase target)
		{
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					if (xmlReader.LocalName == "MaxEntriesReturned") {
						// With <MaxEntriesReturned>25</MaxEntriesReturned>, Offset becomes 25 and
						// IsInclusive becomes true. Nodes with any other name change nothing.
						target.Offset = xmlReader.ReadContentAsInt ();
						target.IsInclusive = true;
					}
				}
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
