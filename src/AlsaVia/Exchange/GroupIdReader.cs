namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	/// <summary>
	/// Reads an element whose only known child is GroupId, which is stored in Owner.
	/// </summary>
	internal class GroupIdReader : ElementReader<OwnerCheckOperation>
	{
		private ReaderBase commonReader;

		private ItemIdReader itemIdReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public GroupIdReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static GroupIdReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<GroupIdReader>(elementName);
			if (instance == null)
			{
				instance = new GroupIdReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, OwnerCheckOperation operation)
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
						// Each read replaces Owner, so a repeated GroupId keeps only the last
						// value.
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
