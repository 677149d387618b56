/*
 * Fills a ListOperation's Items array from an ExtendedProperties element. Each ExtendedProperty
 * child becomes an ExtendedPropertyPath through a PropertyIdentifierReader. Elements other than
 * ExtendedProperties go to a shared common reader. GetOrCreate checks ElementObjectRegistry before
 * constructing a reader for an element name.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Collections.Generic;
	using System.Xml;

	internal class ExtendedPropertiesReader2 : ElementReader<ListOperation>
	{
		private ReaderBase commonReader;

		private PropertyIdentifierReader propertyIdentifierReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public ExtendedPropertiesReader2(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static ExtendedPropertiesReader2 GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<ExtendedPropertiesReader2>(elementName);
			if (instance == null)
			{
				instance = new ExtendedPropertiesReader2(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, ListOperation operation)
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
					if (string.Equals(text, "ExtendedProperties"))
					{
						// XmlReader.ReadSubtree bounds the walk to this ExtendedProperties element
						// and its descendants.
						XmlReader xmlReader = reader.ReadSubtree();
						// Entries are collected in document order. An ExtendedProperties element
						// with no ExtendedProperty children still sets Items to an empty array
						// rather than leaving it unchanged.
						List<ExtendedPropertyPath> list = new List<ExtendedPropertyPath>();
						while (this.HasMoreContent(xmlReader))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string text2 = xmlReader.LocalName;
								if (string.Equals(text2, "ExtendedProperty"))
								{
									this.propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate("ExtendedProperty");
									list.Add(this.propertyIdentifierReader.CreateAndRead(xmlReader.ReadSubtree()));
									base.SkipAttributesOfElement(reader, "ExtendedProperty");
								}
							}
							this.AdvanceReader(xmlReader);
						}
						// A new array is assigned, so a second ExtendedProperties element replaces
						// the earlier list instead of appending to it.
						operation.Items = list.ToArray();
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
