/*
 * Consumes an element that the calling parser has no case for. ReadUnknownElement advances the
 * reader in the same loop the parsers use, but it reads no values and never writes to the
 * FolderIdentity it receives. Each folder-identity parser fetches it once, under a null name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class UnknownElementReader : XmlElementObject
	{
		public UnknownElementReader(string elementName) : base(elementName)
		{
		}

		public static UnknownElementReader GetOrCreate(string elementName)
		{
			UnknownElementReader reader = ElementObjectRegistry.FindElement<UnknownElementReader>(elementName);
			if (reader == null)
			{
				reader = new UnknownElementReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public void ReadUnknownElement(XmlReader reader, FolderIdentity identity)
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
