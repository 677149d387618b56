/*
 * Fills a ShareFolderRequest from three text elements. SmtpAddress and SharedFolderId are copied
 * as strings, and DataType is run through SharingDataTypeParser. Unknown elements go to the shared
 * ReaderBase, and GetOrCreate caches one instance per element name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SharingInvitationReader : ElementReader<ShareFolderRequest>
	{
		private ReaderBase baseReader;

		public SharingInvitationReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		public static SharingInvitationReader GetOrCreate(string elementName)
		{
			SharingInvitationReader reader = ElementObjectRegistry.FindElement<SharingInvitationReader>(elementName);
			if (reader == null)
			{
				reader = new SharingInvitationReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, ShareFolderRequest request)
		{
			if (ReadUntilElement(reader))
			{
				AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
					case "SmtpAddress":
						// A self-closing element leaves FolderId unchanged; an open and close tag
						// with no text stores an empty string.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.FolderId = reader.Value;
						}
						break;
					case "DataType":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.SharingData = SharingDataTypeParser.Parse(reader.Value);
							// IncludeSubfolders becomes true only when DataType has content and
							// the parser returns without throwing.
							request.IncludeSubfolders = true;
						}
						break;
					case "SharedFolderId":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// SharedFolderId text is copied unconverted into RecipientAddress.
							request.RecipientAddress = reader.Value;
						}
						break;
					default:
						baseReader.ReadCommonElement(reader, request);
						break;
					}
				}
				if (HasElementName)
				{
					AdvanceReader(reader);
				}
			}
			while (CanReadElement(reader));
		}
	}
}
