/*
 * Reads a GetAvailabilityRequest whose only named element, ExternalDirectoryObjectId, supplies
 * Mailbox as the text of its first child; anything else is passed to the common reader. GetCached
 * keeps one instance per element name.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class ExternalDirectoryObjectIdReader : ElementReader<GetAvailabilityRequest>
	{
		public ExternalDirectoryObjectIdReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static ExternalDirectoryObjectIdReader GetCached(string elementName)
		{
			ExternalDirectoryObjectIdReader instance = ElementObjectRegistry.FindElement<ExternalDirectoryObjectIdReader>(elementName);
			if (instance == null)
			{
				instance = new ExternalDirectoryObjectIdReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, GetAvailabilityRequest request)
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
					if (localName == "ExternalDirectoryObjectId")
					{
						// A self-closing ExternalDirectoryObjectId has no child, so Mailbox is
						// left unchanged. Otherwise Read steps onto the child and Value gives its
						// text; for example,
						// <ExternalDirectoryObjectId>abc</ExternalDirectoryObjectId> sets Mailbox
						// to "abc".
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.Mailbox = reader.Value;
						}
					}
					else
					{
						this.commonReader.ReadCommonElement(reader, request);
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
		private ReaderBase commonReader;
	}
}
