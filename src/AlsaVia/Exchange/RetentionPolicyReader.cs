/*
 * Reads a FindRetentionPoliciesResponse. The RetentionPolicyTags child is walked through a subtree
 * reader, each RetentionPolicyTag inside it becomes a RetentionPolicy through
 * RetentionPolicyTagReader, and the collected list is assigned to Policies. Every other element or
 * attribute is passed to the ResponseMessageReader2 obtained in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RetentionPolicyReader : ElementReader<FindRetentionPoliciesResponse>
	{
		private ResponseMessageReader2 responseReader;

		private RetentionPolicyTagReader tagReader;

		public RetentionPolicyReader(string name) : base(name)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static RetentionPolicyReader GetOrCreate(string name)
		{
			RetentionPolicyReader instance = ElementObjectRegistry.FindElement<RetentionPolicyReader>(name);
			if (instance == null)
			{
				instance = new RetentionPolicyReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, FindRetentionPoliciesResponse response)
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
					if ((empty = xmlReader.LocalName) != null && empty == "RetentionPolicyTags")
					{
						XmlReader reader = xmlReader.ReadSubtree();
						// A fresh list is built for each RetentionPolicyTags element, so a later
						// one replaces the earlier Policies array, and an element with no tags
						// gives a zero-length array.
						List<RetentionPolicy> list = new List<RetentionPolicy>();
						while (base.HasMoreContent(reader))
						{
							if (xmlReader.NodeType == XmlNodeType.Element)
							{
								string childName;
								if ((childName = reader.LocalName) != null && childName == "RetentionPolicyTag")
								{
									// The tag reader is looked up by name for every tag, and this
									// field only records the last one fetched.
									tagReader = RetentionPolicyTagReader.GetOrCreate("RetentionPolicyTag");
									list.Add(tagReader.CreateAndRead(reader.ReadSubtree()));
									base.SkipAttributesOfElement(xmlReader, "RetentionPolicyTag");
								}
							}
							// The subtree reader is advanced after each node, tag or not, until
							// HasMoreContent reports nothing left.
							base.AdvanceReader(reader);
						}
						response.Policies = list.ToArray();
					}
					else
					{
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
