/*
 * Reads a RequestId value into the GroupName of a DistributionGroup. Every other node is passed
 * over without being read or delegated, and the loop moves on only through the base class's
 * ReadUntilElement, AdvanceReader and CanReadElement.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RequestIdResponseReader : ElementReader<DistributionGroup>
	{
		public RequestIdResponseReader(string name) : base(name)
		{
		}

		public static RequestIdResponseReader GetOrCreate(string name)
		{
			RequestIdResponseReader instance = ElementObjectRegistry.FindElement<RequestIdResponseReader>(name);
			if (instance == null)
			{
				instance = new RequestIdResponseReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, DistributionGroup group)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string empty;
					if ((empty = xmlReader.LocalName) != null && empty == "RequestId")
					{
						// If RequestId appears more than once, the last value read is the one kept
						// in GroupName.
						group.GroupName = xmlReader.ReadContentAsString();
					}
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
