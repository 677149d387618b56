/*
 * Reads a GetPasswordPolicyRequest. A ReminderItemActions element is expanded into an array of
 * ReminderAction objects, one per ReminderItemAction child read by ReminderActionReader, and
 * stored in PolicyScopes. Other elements and attributes go to the shared ReaderBase, and
 * GetOrCreate caches one instance per element name.
 */
using System.Xml;
using System.Collections.Generic;
namespace AlsaVia.Exchange
{
	internal class ReminderItemActionsReader : ElementReader<GetPasswordPolicyRequest>
	{
		private ReaderBase baseReader;

		private ReminderActionReader reminderActionReader;

		public ReminderItemActionsReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		public static ReminderItemActionsReader GetOrCreate(string elementName)
		{
			ReminderItemActionsReader reader = ElementObjectRegistry.FindElement<ReminderItemActionsReader>(elementName);
			if (reader == null)
			{
				reader = new ReminderItemActionsReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, GetPasswordPolicyRequest request)
		{
			if (ReadUntilElement(reader))
			{
				AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					if (reader.LocalName == "ReminderItemActions")
					{
						XmlReader subtree = reader.ReadSubtree();
						// A new list is built for each ReminderItemActions element, so a second
						// such element replaces PolicyScopes rather than adding to it.
						List<ReminderAction> actions = new List<ReminderAction>();
						while (HasMoreContent(subtree))
						{
							if (reader.NodeType == XmlNodeType.Element && subtree.LocalName == "ReminderItemAction")
							{
								reminderActionReader = ReminderActionReader.GetOrCreate("ReminderItemAction");
								// Each action is read from its own nested subtree of the
								// ReminderItemActions subtree.
								actions.Add(reminderActionReader.CreateAndRead(subtree.ReadSubtree()));
								SkipAttributesOfElement(reader, "ReminderItemAction");
							}
							// The subtree reader advances on every pass, matched or not, so
							// unrelated children are passed over.
							AdvanceReader(subtree);
						}
						// With no ReminderItemAction children, PolicyScopes becomes an empty array
						// rather than null.
						request.PolicyScopes = actions.ToArray();
					}
					else
					{
						baseReader.ReadCommonElement(reader, request);
					}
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
