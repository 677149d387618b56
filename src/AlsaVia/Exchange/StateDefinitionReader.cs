/*
 * Reads a state definition element into an ActionContainer, choosing a reader by the child's local
 * name. Delete-from-folder, deleted-occurrence and location-based definitions each go to their own
 * reader, fetched from the registry under the matching element name. The object that reader builds
 * becomes container.Action, and any other child name is ignored.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class StateDefinitionReader : ElementReader<ActionContainer>
	{
		/// <summary>
		/// These three fields are set only inside ReadContent, each just before its reader is used.
		/// </summary>
		private DeleteFromFolderStateReader deleteFromFolderStateReader;

		private DeletedOccurrenceStateReader deletedOccurrenceStateReader;

		private LocationStateReader locationStateReader;

		public StateDefinitionReader(string name) : base(name)
		{
		}

		public static StateDefinitionReader GetOrCreate(string name)
		{
			StateDefinitionReader instance = ElementObjectRegistry.FindElement<StateDefinitionReader>(name);
			if (instance == null)
			{
				instance = new StateDefinitionReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, ActionContainer container)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string localName = xmlReader.LocalName;
					if (!(localName == "DeleteFromFolderStateDefinition"))
					{
						if (!(localName == "DeletedOccurrenceStateDefinition"))
						{
							if (localName == "LocationBasedStateDefinition")
							{
								this.locationStateReader = LocationStateReader.GetOrCreate("LocationBasedStateDefinition");
								// Each branch overwrites Action, so if more than one definition
								// appears, the last one read wins. A container with none keeps its
								// previous Action.
								container.Action = this.locationStateReader.CreateAndRead(xmlReader.ReadSubtree());
								// SkipAttributesOfElement is called with the same name after the
								// subtree reader has consumed the child.
								base.SkipAttributesOfElement(xmlReader, "LocationBasedStateDefinition");
							}
						}
						else
						{
							this.deletedOccurrenceStateReader = DeletedOccurrenceStateReader.GetOrCreate("DeletedOccurrenceStateDefinition");
							container.Action = this.deletedOccurrenceStateReader.CreateAndRead(xmlReader.ReadSubtree());
							base.SkipAttributesOfElement(xmlReader, "DeletedOccurrenceStateDefinition");
						}
					}
					else
					{
						this.deleteFromFolderStateReader = DeleteFromFolderStateReader.GetOrCreate("DeleteFromFolderStateDefinition");
						container.Action = this.deleteFromFolderStateReader.CreateAndRead(xmlReader.ReadSubtree());
						base.SkipAttributesOfElement(xmlReader, "DeleteFromFolderStateDefinition");
					}
				}
				if (base.HasElementName)
				{
					base.AdvanceReader(xmlReader);
				}
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
