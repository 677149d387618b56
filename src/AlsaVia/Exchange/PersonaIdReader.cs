/*
 * Reads a GetMailboxPolicyRequest. A PersonaId element is parsed by an ItemIdReader into
 * PolicyShape, an EmailAddress element is parsed by an EmailAddressParser into Mailbox, and
 * everything else goes to the common reader. GetCached keeps one instance per element name, and
 * the child-reader fields are refreshed each time their element is met.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class PersonaIdReader : ElementReader<GetMailboxPolicyRequest>
	{
		public PersonaIdReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static PersonaIdReader GetCached(string elementName)
		{
			PersonaIdReader instance = ElementObjectRegistry.FindElement<PersonaIdReader>(elementName);
			if (instance == null)
			{
				instance = new PersonaIdReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, GetMailboxPolicyRequest request)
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
					if (localName == "PersonaId")
					{
						// The reader named after this element is requested on every occurrence, so
						// the field holds the one used for the latest PersonaId.
						this.itemIdReader = ItemIdReader.GetInstance("PersonaId");
						request.PolicyShape = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "PersonaId");
					}
					else if (localName == "EmailAddress")
					{
						this.emailAddressParser = EmailAddressParser.GetOrCreate("EmailAddress");
						request.Mailbox = this.emailAddressParser.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "EmailAddress");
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
		private ItemIdReader itemIdReader;
		private EmailAddressParser emailAddressParser;
	}
}
