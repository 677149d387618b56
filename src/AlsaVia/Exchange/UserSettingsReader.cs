/*
 * Copies four text children of one XML element into a TextOperation, storing each as an unparsed
 * string. Culture goes to Name, TimeZone to Type, UserObjectGuid to Value and TenantGuid to
 * Format. Other elements go to a shared common reader. Readers are cached per element name through
 * ElementObjectRegistry.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	internal class UserSettingsReader : ElementReader<TextOperation>
	{
		private ReaderBase commonReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public UserSettingsReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static UserSettingsReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<UserSettingsReader>(elementName);
			if (instance == null)
			{
				instance = new UserSettingsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, TextOperation operation)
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
					// Each branch reads only when the element is not an empty tag. So <Culture/>
					// leaves Name unchanged, while <Culture></Culture> sets it to "" from the end
					// tag's empty Value.
					if (name == "Culture")
					{
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							operation.Name = reader.Value;
						}
					}
					else if (name == "TimeZone")
					{
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							operation.Type = reader.Value;
						}
					}
					else if (name == "UserObjectGuid")
					{
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// No GUID parsing happens here, so whatever text appears is stored as
							// is, and a repeated element overwrites the earlier value.
							operation.Value = reader.Value;
						}
					}
					else if (name == "TenantGuid")
					{
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							operation.Format = reader.Value;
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
