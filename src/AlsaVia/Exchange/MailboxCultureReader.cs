using AlsaVia.Exchange;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads the text content of a mailbox culture element into ExtensibleElement.Value. Child
	/// elements and attributes are ignored.
	/// </summary>
	internal class MailboxCultureReader : ElementReader<ExtensibleElement>
	{
		public MailboxCultureReader(string elementName) : base(elementName)
		{
		}

		public static MailboxCultureReader GetInstance(string elementName)
		{
			MailboxCultureReader instance = ElementObjectRegistry.FindElement<MailboxCultureReader>(elementName);
			if (instance == null)
			{
				instance = new MailboxCultureReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, ExtensibleElement element)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			for (;;)
			{
				// Every text node overwrites Value, so if the content is split into several text
				// nodes, only the last one remains. An element with no text leaves Value
				// unchanged.
				if (reader.NodeType == XmlNodeType.Text)
				{
					element.Value = reader.Value;
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
				if (!this.CanReadElement(reader))
				{
					break;
				}
			}
		}
	}
}
