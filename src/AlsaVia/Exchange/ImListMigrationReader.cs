namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	/// <summary>
	/// Reads a single boolean flag that says whether the list migration has completed.
	/// </summary>
	internal class ImListMigrationReader : ElementReader<ToggleOperation>
	{
		private ReaderBase commonReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public ImListMigrationReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static ImListMigrationReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<ImListMigrationReader>(elementName);
			if (instance == null)
			{
				instance = new ImListMigrationReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, ToggleOperation operation)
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
					if (string.Equals(text, "ImListMigrationCompleted"))
					{
						// An empty element leaves Enabled unchanged rather than setting it to
						// false.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// Convert.ToBoolean accepts only "True" or "False" in any letter case
							// and throws FormatException on anything else, including the XML forms
							// "1" and "0".
							operation.Enabled = Convert.ToBoolean(reader.Value);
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
