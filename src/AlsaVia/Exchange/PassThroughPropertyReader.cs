/*
 * Reads a SyncFolderResponse without matching any element names of its own. Each element or
 * attribute node is handed to the ResponseMessageReader2 fetched in the constructor under a null
 * name. Between calls, the loop advances the reader itself, subject to HasElementName and
 * CanReadElement.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PassThroughPropertyReader : ElementReader<SyncFolderResponse>
	{
		private ResponseMessageReader2 responseReader;

		public PassThroughPropertyReader(string name) : base(name)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static PassThroughPropertyReader GetOrCreate(string name)
		{
			PassThroughPropertyReader instance = ElementObjectRegistry.FindElement<PassThroughPropertyReader>(name);
			if (instance == null)
			{
				instance = new PassThroughPropertyReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, SyncFolderResponse response)
		{
			// When ReadUntilElement returns true, the reader is advanced once more before the
			// first node is examined.
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					responseReader.ReadContent(xmlReader, response);
				}
				if (!HasElementName)
				{
					continue;
				}
				base.AdvanceReader(xmlReader);
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
