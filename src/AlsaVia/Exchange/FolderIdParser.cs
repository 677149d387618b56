/*
 * Fills an AliasEntry from one element. Id content becomes Alias, ChangeKey content becomes
 * Domain, and any other node is passed to the UnknownElementReader that the constructor fetches.
 * FolderParser obtains this parser for its FolderId children.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class FolderIdParser : ElementReader<AliasEntry>
	{
		private UnknownElementReader unknownElementReader;

		public FolderIdParser(string elementName) : base(elementName)
		{
			this.unknownElementReader = UnknownElementReader.GetOrCreate(null);
		}

		public static FolderIdParser GetOrCreate(string elementName)
		{
			FolderIdParser parser = ElementObjectRegistry.FindElement<FolderIdParser>(elementName);
			if (parser == null)
			{
				parser = new FolderIdParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, AliasEntry entry)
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
					if (localName == "Id")
					{
						// ReadContentAsString returns the attribute value when the reader sits on
						// an Id attribute, and a second Id overwrites the first.
						entry.Alias = reader.ReadContentAsString();
					}
					else if (localName == "ChangeKey")
					{
						entry.Domain = reader.ReadContentAsString();
					}
					else
					{
						this.unknownElementReader.ReadUnknownElement(reader, entry);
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
