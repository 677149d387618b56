/*
 * Reads a GetRulesResponse body. An ImItemList child is parsed by GroupsAndPersonasReader into
 * RuleSet, and every other element or attribute is passed to the ResponseMessageReader2 obtained
 * in the constructor, along with the same response object.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ImItemListPropertyReader : ElementReader<GetRulesResponse>
	{
		private ResponseMessageReader2 responseReader;

		private GroupsAndPersonasReader groupsReader;

		public ImItemListPropertyReader(string name) : base(name)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static ImItemListPropertyReader GetOrCreate(string name)
		{
			ImItemListPropertyReader instance = ElementObjectRegistry.FindElement<ImItemListPropertyReader>(name);
			if (instance == null)
			{
				instance = new ImItemListPropertyReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, GetRulesResponse response)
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
					if ((empty = xmlReader.LocalName) != null && empty == "ImItemList")
					{
						// The list reader is fetched under the name ImItemList, the same element
						// name matched just above.
						groupsReader = GroupsAndPersonasReader.GetOrCreate("ImItemList");
						response.RuleSet = groupsReader.CreateAndRead(xmlReader.ReadSubtree());
						base.SkipAttributesOfElement(xmlReader, "ImItemList");
					}
					else
					{
						// This call is made for each non-ImItemList node, at the position this
						// loop has reached; the loop then applies its own HasElementName and
						// AdvanceReader step.
						responseReader.ReadContent(xmlReader, response);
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
