/*
 * Moves the reader through one element without reading any values. The MailboxBase argument is
 * never used, and the loop calls AdvanceReader only while HasElementName is set and repeats while
 * CanReadElement allows. EmailAddressParser hands it the children it has no case for.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class GenericElementParser : ElementReader<MailboxBase>
	{
		public GenericElementParser(string elementName) : base(elementName)
		{
		}

		public static GenericElementParser GetOrCreate(string elementName)
		{
			GenericElementParser parser = ElementObjectRegistry.FindElement<GenericElementParser>(elementName);
			if (parser == null)
			{
				parser = new GenericElementParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, MailboxBase mailbox)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
