/*
 * Reads an ImItemList element into a RuleSet. The Groups child becomes the Rules array, with one
 * Rule per ImGroup read by ImGroupReader. The Personas child becomes the Folders array, with one
 * RuleFolder per Persona read by PersonaReader. Each array is built from a subtree reader over its
 * child and assigned as a whole, so a second Groups or Personas child replaces the earlier array.
 * Other children are passed over.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class GroupsAndPersonasReader : ElementReader<RuleSet>
	{
		private ImGroupReader groupReader;

		private PersonaReader personaReader;

		public GroupsAndPersonasReader(string name) : base(name)
		{
		}

		public static GroupsAndPersonasReader GetOrCreate(string name)
		{
			GroupsAndPersonasReader instance = ElementObjectRegistry.FindElement<GroupsAndPersonasReader>(name);
			if (instance == null)
			{
				instance = new GroupsAndPersonasReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, RuleSet ruleSet)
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
					if ((empty = xmlReader.LocalName) != null)
					{
						if (empty == "Groups")
						{
							// The inner loop runs while HasMoreContent reports content on the
							// subtree reader and advances that reader after each node, whether or
							// not it was an ImGroup.
							XmlReader reader = xmlReader.ReadSubtree();
							List<Rule> list = new List<Rule>();
							while (base.HasMoreContent(reader))
							{
								if (xmlReader.NodeType == XmlNodeType.Element)
								{
									string childName;
									if ((childName = reader.LocalName) != null && childName == "ImGroup")
									{
										// The group reader is looked up under the fixed name
										// ImGroup for every child, so the field only records the
										// last one fetched.
										groupReader = ImGroupReader.GetOrCreate("ImGroup");
										list.Add(groupReader.CreateAndRead(reader.ReadSubtree()));
										base.SkipAttributesOfElement(xmlReader, "ImGroup");
									}
								}
								base.AdvanceReader(reader);
							}
							// A Groups element with no ImGroup children still assigns Rules, as an
							// empty array.
							ruleSet.Rules = list.ToArray();
						}
						else if (empty == "Personas")
						{
							XmlReader reader2 = xmlReader.ReadSubtree();
							List<RuleFolder> list2 = new List<RuleFolder>();
							while (base.HasMoreContent(reader2))
							{
								if (xmlReader.NodeType == XmlNodeType.Element)
								{
									string personaName;
									if ((personaName = reader2.LocalName) != null && personaName == "Persona")
									{
										// Create is called for each Persona child, unlike the
										// registry lookup used for groups.
										personaReader = PersonaReader.Create("Persona");
										list2.Add(personaReader.CreateAndRead(reader2.ReadSubtree()));
										base.SkipAttributesOfElement(xmlReader, "Persona");
									}
								}
								base.AdvanceReader(reader2);
							}
							// As with Rules, an empty Personas element leaves Folders as an empty
							// array, not null.
							ruleSet.Folders = list2.ToArray();
						}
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
