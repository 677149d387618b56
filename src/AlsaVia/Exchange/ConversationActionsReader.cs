/*
 * Reads a GetStatisticsRequest. A ConversationActions element is walked child by child, each
 * ConversationAction child is parsed by a ConversationActionParser, and the results become the
 * Statistics array. Every other element or attribute goes to the common reader, and instances are
 * cached per element name via GetCached.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class ConversationActionsReader : ElementReader<GetStatisticsRequest>
	{
		public ConversationActionsReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static ConversationActionsReader GetCached(string elementName)
		{
			ConversationActionsReader instance = ElementObjectRegistry.FindElement<ConversationActionsReader>(elementName);
			if (instance == null)
			{
				instance = new ConversationActionsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, GetStatisticsRequest request)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					if (localName == "ConversationActions")
					{
						XmlReader subtree = reader.ReadSubtree();
						List<ConversationAction> list = new List<ConversationAction>();
						// The reader from ReadSubtree covers only this element and its
						// descendants, so this loop cannot run past the ConversationActions end
						// tag.
						while (this.HasMoreContent(subtree))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string childName = subtree.LocalName;
								if (childName == "ConversationAction")
								{
									this.actionParser = ConversationActionParser.GetOrCreate("ConversationAction");
									list.Add(this.actionParser.CreateAndRead(subtree.ReadSubtree()));
									this.SkipAttributesOfElement(reader, "ConversationAction");
								}
							}
							this.AdvanceReader(subtree);
						}
						request.Statistics = list.ToArray();
					}
					else
					{
						this.commonReader.ReadCommonElement(reader, request);
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
		private ReaderBase commonReader;
		/// <summary>
		/// Holds the parser fetched for the most recent ConversationAction. It is looked up again
		/// for every child rather than kept from the constructor.
		/// </summary>
		private ConversationActionParser actionParser;
	}
}
