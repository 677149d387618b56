/*
 * Reads a GetCategoryRequest. An AttachmentIds element is walked child by child, each AttachmentId
 * child is parsed by an IdOnlyItemReader, and the collected list becomes the Categories array.
 * Other elements go to the common reader, and GetCached keeps one instance per element name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class AttachmentIdsReader : ElementReader<GetCategoryRequest>
	{
		public AttachmentIdsReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static AttachmentIdsReader GetCached(string elementName)
		{
			AttachmentIdsReader instance = ElementObjectRegistry.FindElement<AttachmentIdsReader>(elementName);
			if (instance == null)
			{
				instance = new AttachmentIdsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, GetCategoryRequest request)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					if (localName == "AttachmentIds")
					{
						XmlReader subtree = reader.ReadSubtree();
						// Categories is replaced by a new array built from this list, so an
						// AttachmentIds element with no AttachmentId children yields an empty
						// array rather than null.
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
							// The subtree reader is advanced after every node, whether or not it
							// was an AttachmentId, so children with other names are stepped over.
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
		private ReaderBase commonReader;
		private IdOnlyItemReader attachmentIdReader;
	}
}
