namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	/// <summary>
	/// Reads a photo request, holding the address in Email and the parsed size in Size.
	/// </summary>
	internal class UserPhotoReader : ElementReader<PhotoOperation>
	{
		private ReaderBase commonReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public UserPhotoReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static UserPhotoReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<UserPhotoReader>(elementName);
			if (instance == null)
			{
				instance = new UserPhotoReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, PhotoOperation operation)
		{
			if (this.ReadUntilElement(reader))
			{
				base.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string name = reader.LocalName;
					if (name == "Email")
					{
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							operation.Email = reader.Value;
						}
					}
					else if (name == "SizeRequested")
					{
						// An empty SizeRequested leaves Size at its existing value.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// Size text is parsed through UserPhotoSizeTypeParser, so how unknown
							// values are handled depends on that parser.
							operation.Size = UserPhotoSizeTypeParser.Parse(reader.Value);
						}
					}
					else
					{
						// Any element other than Email and SizeRequested falls through to the
						// shared reader.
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
