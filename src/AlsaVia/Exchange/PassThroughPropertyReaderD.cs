/*
 * Reads a MoveItemsResponse by giving every element or attribute node to the
 * ResponseMessageReader2 obtained under a null name in the constructor; no names are matched here.
 * The loop's own advancing between calls depends on HasElementName and CanReadElement.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PassThroughPropertyReaderD : ElementReader<MoveItemsResponse>
	{
		private ResponseMessageReader2 responseReader;

		public PassThroughPropertyReaderD(string name) : base(name)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static PassThroughPropertyReaderD GetOrCreate(string name)
		{
			PassThroughPropertyReaderD instance = ElementObjectRegistry.FindElement<PassThroughPropertyReaderD>(name);
			if (instance == null)
			{
				instance = new PassThroughPropertyReaderD(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, MoveItemsResponse response)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					// Each element or attribute node is delegated with the same MoveItemsResponse,
					// so every field is set through the delegate.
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
