/*
 * Fills an OwnedOperation from one XML element. A GroupId child is parsed by an ItemIdReader into
 * Owner, and the text of a NewDisplayName child becomes Label. Other elements go to a shared
 * common reader. Readers are cached per element name through ElementObjectRegistry.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	internal class GroupUpdateReader : ElementReader<OwnedOperation>
	{
		private ReaderBase commonReader;

		private ItemIdReader itemIdReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public GroupUpdateReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static GroupUpdateReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<GroupUpdateReader>(elementName);
			if (instance == null)
			{
				instance = new GroupUpdateReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, OwnedOperation operation)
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
						operation.Owner = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
						base.SkipAttributesOfElement(reader, "GroupId");
					}
					else if (string.Equals(text, "NewDisplayName"))
					{
						// An empty-tag NewDisplayName leaves Label as it was. An open and close
						// pair with no text moves the reader onto the end tag, whose Value is an
						// empty string, so Label becomes "".
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// Only the first text node is taken. For example,
							// <NewDisplayName>A<!--x-->B</NewDisplayName> sets Label to "A".
							operation.Label = reader.Value;
						}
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
