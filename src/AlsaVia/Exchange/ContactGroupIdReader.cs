namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	/// <summary>
	/// Reads a contact-in-group reference into a copy request, with ContactId as the source and
	/// GroupId as the target.
	/// </summary>
	internal class ContactGroupIdReader : ElementReader<CopyItemRequest>
	{
		private ReaderBase commonReader;

		private ItemIdReader itemIdReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public ContactGroupIdReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static ContactGroupIdReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<ContactGroupIdReader>(elementName);
			if (instance == null)
			{
				instance = new ContactGroupIdReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		/// <summary>The ContactId and GroupId describe a specific contact as a member of a specific group.</summary>
		public override void ReadContent(XmlReader reader, CopyItemRequest operation)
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
					if (string.Equals(text, "ContactId"))
					{
						// The same id reader field is reused for both ids and is looked up again
						// each time under the element's own name.
						this.itemIdReader = ItemIdReader.GetInstance("ContactId");
						operation.SourceItem = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
						base.SkipAttributesOfElement(reader, "ContactId");
					}
					else if (string.Equals(text, "GroupId"))
					{
						this.itemIdReader = ItemIdReader.GetInstance("GroupId");
						// If GroupId appears more than once, the last one read wins.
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
