/*
 * Reads a CopyItemsResponse by handing every element or attribute node to the
 * ResponseMessageReader2 obtained under a null name in the constructor; no names are matched here.
 * The loop advances the reader itself between calls, subject to HasElementName and CanReadElement.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PassThroughPropertyReaderC : ElementReader<CopyItemsResponse>
	{
		private ResponseMessageReader2 responseReader;

		public PassThroughPropertyReaderC(string name) : base(name)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static PassThroughPropertyReaderC GetOrCreate(string name)
		{
			PassThroughPropertyReaderC instance = ElementObjectRegistry.FindElement<PassThroughPropertyReaderC>(name);
			if (instance == null)
			{
				instance = new PassThroughPropertyReaderC(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, CopyItemsResponse response)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					// Every element or attribute node reaches this call, and other node types are
					// stepped over by the loop alone.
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
