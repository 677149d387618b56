/*
 * Reads a GetTeamMailboxRequest. An EmailAddress element is parsed into request.Mailbox by the
 * EmailAddressParser registered under that name, and any other element or attribute goes to the
 * shared ReaderBase. GetOrCreate caches one instance per element name.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class EmailAddressReader5 : ElementReader<GetTeamMailboxRequest>
	{
		private ReaderBase baseReader;

		private EmailAddressParser emailAddressParser;

		public EmailAddressReader5(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		public static EmailAddressReader5 GetOrCreate(string elementName)
		{
			EmailAddressReader5 reader = ElementObjectRegistry.FindElement<EmailAddressReader5>(elementName);
			if (reader == null)
			{
				reader = new EmailAddressReader5(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, GetTeamMailboxRequest request)
		{
			if (ReadUntilElement(reader))
			{
				AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					if (reader.LocalName == "EmailAddress")
					{
						// The parser is looked up by name on each match and kept in the field,
						// which holds only the most recent one.
						emailAddressParser = EmailAddressParser.GetOrCreate("EmailAddress");
						request.Mailbox = emailAddressParser.CreateAndRead(reader.ReadSubtree());
						// After the subtree has been read, SkipAttributesOfElement is called on
						// the outer reader with the same element name.
						SkipAttributesOfElement(reader, "EmailAddress");
					}
					else
					{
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
