/*
 * Reads a SyncItemsResponse by passing every element or attribute node to the
 * ResponseMessageReader2 obtained under a null name in the constructor; no names are matched here.
 * The loop's own advancing between calls depends on HasElementName and CanReadElement.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PassThroughPropertyReaderB : ElementReader<SyncItemsResponse>
	{
		private ResponseMessageReader2 responseReader;

		public PassThroughPropertyReaderB(string name) : base(name)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static PassThroughPropertyReaderB GetOrCreate(string name)
		{
			PassThroughPropertyReaderB instance = ElementObjectRegistry.FindElement<PassThroughPropertyReaderB>(name);
			if (instance == null)
			{
				instance = new PassThroughPropertyReaderB(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, SyncItemsResponse response)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					// Attribute nodes are delegated as well as elements, with the same response
					// object each time.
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
