namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	/// <summary>
	/// Has no elements of its own, so every element and attribute it meets is passed to the shared
	/// fallback reader.
	/// </summary>
	internal class PassThroughReader3 : ElementReader<DefaultOperation>
	{
		private ReaderBase commonReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public PassThroughReader3(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static PassThroughReader3 GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<PassThroughReader3>(elementName);
			if (instance == null)
			{
				instance = new PassThroughReader3(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, DefaultOperation operation)
		{
			// The skip to the first element still has to run so that the loop starts on content
			// and not on the wrapper.
			if (this.ReadUntilElement(reader))
			{
				base.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					this.commonReader.ReadCommonElement(reader, operation);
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
