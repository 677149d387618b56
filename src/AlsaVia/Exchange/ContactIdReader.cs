namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	/// <summary>
	/// Reads a contact reference, taking ContactId into Owner.
	/// </summary>
	internal class ContactIdReader : ElementReader<OwnerRefreshOperation>
	{
		private ReaderBase commonReader;

		private ItemIdReader itemIdReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public ContactIdReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static ContactIdReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<ContactIdReader>(elementName);
			if (instance == null)
			{
				instance = new ContactIdReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, OwnerRefreshOperation operation)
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
						this.itemIdReader = ItemIdReader.GetInstance("ContactId");
						// ReadSubtree restricts the id reader to the ContactId element.
						operation.Owner = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
						base.SkipAttributesOfElement(reader, "ContactId");
					}
					else
					{
						// Elements other than ContactId are handled by the shared fallback reader.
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
