/*
 * Fills a SetTeamMailboxLifecycleRequest. EmailAddress becomes Mailbox through an
 * EmailAddressParser, SharePointSiteUrl text is copied into Comment, and State is parsed into
 * LifecycleState by TeamMailboxLifecycleStateTypeParser. Anything else goes to the shared
 * ReaderBase, and GetOrCreate caches one instance per element name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class TeamMailboxReader : ElementReader<SetTeamMailboxLifecycleRequest>
	{
		private ReaderBase baseReader;

		private EmailAddressParser emailAddressParser;

		public TeamMailboxReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		public static TeamMailboxReader GetOrCreate(string elementName)
		{
			TeamMailboxReader reader = ElementObjectRegistry.FindElement<TeamMailboxReader>(elementName);
			if (reader == null)
			{
				reader = new TeamMailboxReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, SetTeamMailboxLifecycleRequest request)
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
					case "EmailAddress":
						emailAddressParser = EmailAddressParser.GetOrCreate("EmailAddress");
						// The parser sees only the EmailAddress subtree; afterwards the outer
						// reader is passed to SkipAttributesOfElement for the same element.
						request.Mailbox = emailAddressParser.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "EmailAddress");
						break;
					case "SharePointSiteUrl":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// An open and close tag with no text stores an empty string in
							// Comment.
							request.Comment = reader.Value;
						}
						break;
					case "State":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// A self-closing State element leaves LifecycleState unchanged, and no
							// flag records whether it was supplied.
							request.LifecycleState = TeamMailboxLifecycleStateTypeParser.Parse(reader.Value);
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
