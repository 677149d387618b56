/*
 * Reads a GetUserPhotoRequest. A RoomList element is parsed by the EmailAddressParser registered
 * under that name and stored in request.User. Every other element or attribute goes to the shared
 * ReaderBase, and GetOrCreate returns an instance cached per element name.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class RoomListReader : ElementReader<GetUserPhotoRequest>
	{
		private ReaderBase baseReader;

		private EmailAddressParser emailAddressParser;

		public RoomListReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		public static RoomListReader GetOrCreate(string elementName)
		{
			RoomListReader reader = ElementObjectRegistry.FindElement<RoomListReader>(elementName);
			if (reader == null)
			{
				reader = new RoomListReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, GetUserPhotoRequest request)
		{
			if (ReadUntilElement(reader))
			{
				AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					if (reader.LocalName == "RoomList")
					{
						emailAddressParser = EmailAddressParser.GetOrCreate("RoomList");
						// ReadSubtree gives the parser a reader limited to the RoomList element
						// and its descendants, so the parser cannot read past that element.
						request.User = emailAddressParser.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "RoomList");
					}
					else
					{
						// A repeated RoomList element overwrites User; anything else is left to
						// ReaderBase.
						baseReader.ReadCommonElement(reader, request);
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
