/*
 * Reads a GetTeamMailboxesRequest by passing every element or attribute node it meets to the
 * shared ReaderBase's ReadCommonElement, because it has no element names of its own to match.
 * GetOrCreate caches one instance per element name in ElementObjectRegistry.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class DefaultElementReader : ElementReader<GetTeamMailboxesRequest>
	{
		private ReaderBase baseReader;

		public DefaultElementReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		public static DefaultElementReader GetOrCreate(string elementName)
		{
			DefaultElementReader reader = ElementObjectRegistry.FindElement<DefaultElementReader>(elementName);
			if (reader == null)
			{
				reader = new DefaultElementReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		/// <summary>
		/// Uses the same loop as the other readers: an optional first advance, then dispatch and
		/// advance until CanReadElement stops it.
		/// </summary>
		public override void ReadContent(XmlReader reader, GetTeamMailboxesRequest request)
		{
			if (ReadUntilElement(reader))
			{
				AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					baseReader.ReadCommonElement(reader, request);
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
