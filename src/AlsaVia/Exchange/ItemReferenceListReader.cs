/*
 * Fills a MultiListOperation from one XML element that holds up to three lists: ContactIds goes to
 * To, GroupIds goes to Cc and ExtendedProperties goes to Items. Each list is built by walking that
 * child's subtree. Every recognised child element is passed to the reader for its kind, and the
 * result is appended in document order. Children with other names inside a list are passed over.
 * Top-level elements other than the three lists go to a shared common reader. Readers are cached
 * per element name through ElementObjectRegistry.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Collections.Generic;
	using System.Xml;

	internal class ItemReferenceListReader : ElementReader<MultiListOperation>
	{
		private ReaderBase commonReader;

		/// <summary>
		/// These reader fields are scratch slots, reassigned on each matching child, so each keeps
		/// just the reader used last.
		/// </summary>
		private OccurrenceItemIdReader occurrenceItemIdReader;

		private ItemRangesReader itemRangesReader;

		private ItemIdReader itemIdReader;

		private RecurringMasterItemIdReader recurringMasterItemIdReader;

		private PropertyIdentifierReader propertyIdentifierReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public ItemReferenceListReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static ItemReferenceListReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<ItemReferenceListReader>(elementName);
			if (instance == null)
			{
				instance = new ItemReferenceListReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, MultiListOperation operation)
		{
			if (this.ReadUntilElement(reader))
			{
				base.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string text = reader.LocalName;
					if (string.Equals(text, "ContactIds"))
					{
						XmlReader xmlReader = reader.ReadSubtree();
						// All four identity kinds share the ItemIdentity list type, so one array
						// can mix them in the order they appear.
						var list = new List<ItemIdentity>();
						while (this.HasMoreContent(xmlReader))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string text2 = xmlReader.LocalName;
								if (string.Equals(text2, "ItemId"))
								{
									this.itemIdReader = ItemIdReader.GetInstance("ItemId");
									list.Add(this.itemIdReader.CreateAndRead(xmlReader.ReadSubtree()));
									base.SkipAttributesOfElement(reader, "ItemId");
								}
								else if (string.Equals(text2, "RecurringMasterItemId"))
								{
									this.occurrenceItemIdReader = OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
									list.Add(this.occurrenceItemIdReader.CreateAndRead(xmlReader.ReadSubtree()));
									base.SkipAttributesOfElement(reader, "RecurringMasterItemId");
								}
								else if (string.Equals(text2, "OccurrenceItemId"))
								{
									this.recurringMasterItemIdReader = RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
									list.Add(this.recurringMasterItemIdReader.CreateAndRead(xmlReader.ReadSubtree()));
									base.SkipAttributesOfElement(reader, "OccurrenceItemId");
								}
								else if (string.Equals(text2, "RecurringMasterItemIdRanges"))
								{
									this.itemRangesReader = ItemRangesReader.GetInstance("RecurringMasterItemIdRanges");
									list.Add(this.itemRangesReader.CreateAndRead(xmlReader.ReadSubtree()));
									base.SkipAttributesOfElement(reader, "RecurringMasterItemIdRanges");
								}
							}
							// The subtree reader advances after every node, matched or not, so an
							// unknown child is passed over rather than ending the list.
							this.AdvanceReader(xmlReader);
						}
						// A new array replaces To. A ContactIds element with no matching children
						// sets To to an empty array, and a repeated ContactIds element overwrites
						// the earlier one.
						operation.To = list.ToArray();
					}
					else if (string.Equals(text, "GroupIds"))
					{
						XmlReader xmlReader = reader.ReadSubtree();
						var list = new List<ItemIdentity>();
						while (this.HasMoreContent(xmlReader))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string text2 = xmlReader.LocalName;
								if (string.Equals(text2, "ItemId"))
								{
									this.itemIdReader = ItemIdReader.GetInstance("ItemId");
									list.Add(this.itemIdReader.CreateAndRead(xmlReader.ReadSubtree()));
									base.SkipAttributesOfElement(reader, "ItemId");
								}
								else if (string.Equals(text2, "RecurringMasterItemId"))
								{
									this.occurrenceItemIdReader = OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
									list.Add(this.occurrenceItemIdReader.CreateAndRead(xmlReader.ReadSubtree()));
									base.SkipAttributesOfElement(reader, "RecurringMasterItemId");
								}
								else if (string.Equals(text2, "OccurrenceItemId"))
								{
									this.recurringMasterItemIdReader = RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
									list.Add(this.recurringMasterItemIdReader.CreateAndRead(xmlReader.ReadSubtree()));
									base.SkipAttributesOfElement(reader, "OccurrenceItemId");
								}
								else if (string.Equals(text2, "RecurringMasterItemIdRanges"))
								{
									this.itemRangesReader = ItemRangesReader.GetInstance("RecurringMasterItemIdRanges");
									list.Add(this.itemRangesReader.CreateAndRead(xmlReader.ReadSubtree()));
									base.SkipAttributesOfElement(reader, "RecurringMasterItemIdRanges");
								}
							}
							this.AdvanceReader(xmlReader);
						}
						// Example: a GroupIds element holding two ItemId children and then one
						// OccurrenceItemId child gives Cc three entries in that order.
						operation.Cc = list.ToArray();
					}
					else if (string.Equals(text, "ExtendedProperties"))
					{
						// This is the same walk ExtendedPropertiesReader2 uses, with each
						// ExtendedProperty child read into an ExtendedPropertyPath.
						XmlReader xmlReader = reader.ReadSubtree();
						var list = new List<ExtendedPropertyPath>();
						while (this.HasMoreContent(xmlReader))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string text2 = xmlReader.LocalName;
								if (string.Equals(text2, "ExtendedProperty"))
								{
									this.propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate("ExtendedProperty");
									list.Add(this.propertyIdentifierReader.CreateAndRead(xmlReader.ReadSubtree()));
									base.SkipAttributesOfElement(reader, "ExtendedProperty");
								}
							}
							this.AdvanceReader(xmlReader);
						}
						// Items, To and Cc are set independently, so an element lacking one of the
						// lists leaves that property as it was before the call.
						operation.Items = list.ToArray();
					}
					else
					{
						this.commonReader.ReadCommonElement(reader, operation);
					}
				}
				if (this.HasElementName)
				{
					base.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
