namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	/// <summary>
	/// Reads a group, taking only DisplayName into Key.
	/// </summary>
	internal class DisplayNameReader : ElementReader<KeyOperation>
	{
		private ReaderBase commonReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public DisplayNameReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static DisplayNameReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<DisplayNameReader>(elementName);
			if (instance == null)
			{
				instance = new DisplayNameReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, KeyOperation operation)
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
					if (string.Equals(text, "DisplayName"))
					{
						// An empty DisplayName element leaves Key unchanged instead of setting it
						// to an empty string.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							operation.Key = reader.Value;
						}
					}
					else
					{
						// Every other element of the group is left to the shared fallback reader.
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
