/*
 * Reads a FindCategoryRequest. An AttachmentShape element is parsed by an ItemResponseShapeReader
 * into Paging. An AttachmentIds element is walked child by child, with each AttachmentId parsed by
 * an IdOnlyItemReader into the Categories array. Any other element or attribute is passed to the
 * common reader; the loop keeps reading siblings while CanReadElement allows, and GetCached
 * returns one instance per element name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class AttachmentShapeReader : ElementReader<FindCategoryRequest>
	{
		public AttachmentShapeReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static AttachmentShapeReader GetCached(string elementName)
		{
			AttachmentShapeReader instance = ElementObjectRegistry.FindElement<AttachmentShapeReader>(elementName);
			if (instance == null)
			{
				instance = new AttachmentShapeReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, FindCategoryRequest request)
		{
			// If ReadUntilElement reports true, the reader is stepped once more before the first
			// node is examined.
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					if (localName == "AttachmentShape")
					{
						this.shapeReader = ItemResponseShapeReader.GetOrCreate("AttachmentShape");
						request.Paging = this.shapeReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "AttachmentShape");
					}
					else if (localName == "AttachmentIds")
					{
						XmlReader subtree = reader.ReadSubtree();
						// A fresh list is built for each AttachmentIds element, so if the element
						// appears twice, the second array replaces the first in Categories.
						List<OccurrenceReference> list = new List<OccurrenceReference>();
						while (this.HasMoreContent(subtree))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string childName = subtree.LocalName;
								if (childName == "AttachmentId")
								{
									this.attachmentIdReader = IdOnlyItemReader.GetInstance("AttachmentId");
									list.Add(this.attachmentIdReader.CreateAndRead(subtree.ReadSubtree()));
									this.SkipAttributesOfElement(reader, "AttachmentId");
								}
							}
							this.AdvanceReader(subtree);
						}
						request.Categories = list.ToArray();
					}
					else
					{
						this.commonReader.ReadCommonElement(reader, request);
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
		/// <summary>
		/// Obtained once in the constructor with a null name and used for every element not matched
		/// by name.
		/// </summary>
		private ReaderBase commonReader;
		private ItemResponseShapeReader shapeReader;
		private IdOnlyItemReader attachmentIdReader;
	}
}
