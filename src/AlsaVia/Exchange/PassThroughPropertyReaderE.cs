/*
 * Reads an ArchiveItemsResponse by passing every element or attribute node to the
 * ResponseMessageReader2 obtained under a null name in the constructor; no names are matched here.
 * The loop advances the reader itself between calls, subject to HasElementName and CanReadElement.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PassThroughPropertyReaderE : ElementReader<ArchiveItemsResponse>
	{
		private ResponseMessageReader2 responseReader;

		public PassThroughPropertyReaderE(string name) : base(name)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static PassThroughPropertyReaderE GetOrCreate(string name)
		{
			PassThroughPropertyReaderE instance = ElementObjectRegistry.FindElement<PassThroughPropertyReaderE>(name);
			if (instance == null)
			{
				instance = new PassThroughPropertyReaderE(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, ArchiveItemsResponse response)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					// The same response object goes to the delegate for every element or attribute
					// node this loop reaches.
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
