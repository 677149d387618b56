/*
 * Fills an ItemIdentifier from a text-body element: a CharacterSet element or attribute node goes
 * to Id and the text node to ChangeKey.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class TextBodyReader : ElementReader<ItemIdentifier>
	{
		public TextBodyReader (string name) : base (name)
		{
		}

		public static TextBodyReader GetOrCreate(string name)
		{
			TextBodyReader textBodyReader = ElementObjectRegistry.FindElement<TextBodyReader>(name);
			if (textBodyReader == null)
			{
				textBodyReader = new TextBodyReader(name);
				ElementObjectRegistry.RegisterElement(textBodyReader);
			}
			return textBodyReader;
		}

		public override void ReadContent(XmlReader reader, ItemIdentifier body)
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
					if (localName != null && localName == "CharacterSet")
					{
						// CharacterSet is the only name recognised; other element or attribute
						// names leave the identifier untouched.
						body.Id = reader.ReadContentAsString();
					}
				}
				// The text check runs for every node the loop visits, so each text node overwrites
				// ChangeKey and the last one remains.
				if (reader.NodeType == XmlNodeType.Text)
				{
					body.ChangeKey = reader.Value;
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
