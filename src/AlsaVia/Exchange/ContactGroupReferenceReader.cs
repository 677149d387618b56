/*
 * Fills a MoveItemRequest from one XML element. Its ContactId child becomes SourceItem and its
 * GroupId child becomes TargetItem, each parsed by an ItemIdReader over the child's subtree. Any
 * other element goes to a shared common reader. GetOrCreate caches instances per element name
 * through ElementObjectRegistry.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	internal class ContactGroupReferenceReader : ElementReader<MoveItemRequest>
	{
		private ReaderBase commonReader;

		/// <summary>
		/// Reassigned for each ContactId or GroupId element, so it only holds the reader used last.
		/// </summary>
		private ItemIdReader itemIdReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public ContactGroupReferenceReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static ContactGroupReferenceReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<ContactGroupReferenceReader>(elementName);
			// A new reader is constructed and registered only when the registry returns nothing,
			// so later lookups for this name can find it.
			if (instance == null)
			{
				instance = new ContactGroupReferenceReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, MoveItemRequest operation)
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
					// string.Equals is ordinal and case-sensitive, and LocalName drops any prefix,
					// so "t:ContactId" matches here while "contactid" falls through to the common
					// reader.
					if (string.Equals(text, "ContactId"))
					{
						this.itemIdReader = ItemIdReader.GetInstance("ContactId");
						operation.SourceItem = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
						base.SkipAttributesOfElement(reader, "ContactId");
					}
					else if (string.Equals(text, "GroupId"))
					{
						this.itemIdReader = ItemIdReader.GetInstance("GroupId");
						operation.TargetItem = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
						base.SkipAttributesOfElement(reader, "GroupId");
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
