/*
 * Fills a DistinguishedFolderIdentity from one element. A Mailbox child is parsed by the
 * registered EmailAddressParser, Id is converted into FolderName by
 * DistinguishedFolderIdNameParser, ChangeKey is stored as text, and any other node is handed to
 * the UnknownElementReader. The constructor fetches that reader once, keyed by a null name.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DistinguishedFolderIdParser : ElementReader<DistinguishedFolderIdentity>
	{
		private UnknownElementReader unknownElementReader;

		private EmailAddressParser emailAddressParser;

		public DistinguishedFolderIdParser(string elementName) : base(elementName)
		{
			this.unknownElementReader = UnknownElementReader.GetOrCreate(null);
		}

		public static DistinguishedFolderIdParser GetOrCreate(string elementName)
		{
			DistinguishedFolderIdParser parser = ElementObjectRegistry.FindElement<DistinguishedFolderIdParser>(elementName);
			if (parser == null)
			{
				parser = new DistinguishedFolderIdParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, DistinguishedFolderIdentity identity)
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
					if (localName == "Mailbox")
					{
						this.emailAddressParser = EmailAddressParser.GetOrCreate("Mailbox");
						identity.Mailbox = this.emailAddressParser.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "Mailbox");
					}
					else if (localName == "Id")
					{
						// ReadContentAsString reads the content at the current position; when the
						// reader is on an Id attribute, that content is the attribute value.
						identity.FolderName = DistinguishedFolderIdNameParser.ParseDistinguishedFolderIdName(reader.ReadContentAsString());
					}
					else if (localName == "ChangeKey")
					{
						identity.ChangeKey = reader.ReadContentAsString();
					}
					else
					{
						// UnknownElementReader does not touch identity and only moves the reader,
						// so unrecognised children are dropped.
						this.unknownElementReader.ReadUnknownElement(reader, identity);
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
