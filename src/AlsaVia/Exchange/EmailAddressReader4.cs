namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	/// <summary>
	/// Reads a mailbox into a pair, with SmtpAddress as Key and DisplayName as Value.
	/// </summary>
	internal class EmailAddressReader4 : ElementReader<PairOperation>
	{
		private ReaderBase commonReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public EmailAddressReader4(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static EmailAddressReader4 GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<EmailAddressReader4>(elementName);
			if (instance == null)
			{
				instance = new EmailAddressReader4(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, PairOperation operation)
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
					if (string.Equals(text, "SmtpAddress"))
					{
						// An empty SmtpAddress leaves Key unchanged.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							operation.Key = reader.Value;
						}
					}
					else if (string.Equals(text, "DisplayName"))
					{
						// An empty DisplayName leaves Value unchanged.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							operation.Value = reader.Value;
						}
					}
					else
					{
						// Elements other than these two go to the shared reader.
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
