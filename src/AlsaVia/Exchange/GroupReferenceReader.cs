namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	/// <summary>
	/// Reads a group reference, taking GroupId into Owner and passing everything else to the shared
	/// reader.
	/// </summary>
	internal class GroupReferenceReader : ElementReader<OwnerLookupOperation>
	{
		private ReaderBase commonReader;

		private ItemIdReader itemIdReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public GroupReferenceReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static GroupReferenceReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<GroupReferenceReader>(elementName);
			if (instance == null)
			{
				instance = new GroupReferenceReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, OwnerLookupOperation operation)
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
					if (string.Equals(text, "GroupId"))
					{
						this.itemIdReader = ItemIdReader.GetInstance("GroupId");
						// If GroupId appears more than once, the last one read wins.
						operation.Owner = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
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
