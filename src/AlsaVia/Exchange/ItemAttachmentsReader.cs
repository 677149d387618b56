/*
 * Reads a GetItemInfoRequest. A ParentItemId element is parsed by an ItemIdReader into ItemShape.
 * An Attachments element is walked child by child, so FileAttachment children (via
 * ContactPhotoReader) and ItemAttachment children (via ItemTypeReader) land in one AttachmentBase
 * list stored as ItemIds. Other elements or attributes go to the common reader, and GetCached
 * keeps one instance per element name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class ItemAttachmentsReader : ElementReader<GetItemInfoRequest>
	{
		public ItemAttachmentsReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static ItemAttachmentsReader GetCached(string elementName)
		{
			ItemAttachmentsReader instance = ElementObjectRegistry.FindElement<ItemAttachmentsReader>(elementName);
			if (instance == null)
			{
				instance = new ItemAttachmentsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, GetItemInfoRequest request)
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
					if (localName == "ParentItemId")
					{
						this.itemIdReader = ItemIdReader.GetInstance("ParentItemId");
						request.ItemShape = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "ParentItemId");
					}
					else if (localName == "Attachments")
					{
						XmlReader subtree = reader.ReadSubtree();
						// File and item attachments share this list in document order. For
						// example, FileAttachment, ItemAttachment, FileAttachment yields a
						// three-entry ItemIds array with the item attachment in the middle.
						List<AttachmentBase> list = new List<AttachmentBase>();
						while (this.HasMoreContent(subtree))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string childName = subtree.LocalName;
								if (childName == "FileAttachment")
								{
									this.fileAttachmentReader = ContactPhotoReader.GetInstance("FileAttachment");
									list.Add(this.fileAttachmentReader.CreateAndRead(subtree.ReadSubtree()));
									this.SkipAttributesOfElement(reader, "FileAttachment");
								}
								else if (childName == "ItemAttachment")
								{
									this.itemAttachmentReader = ItemTypeReader.GetInstance("ItemAttachment");
									list.Add(this.itemAttachmentReader.CreateAndRead(subtree.ReadSubtree()));
									this.SkipAttributesOfElement(reader, "ItemAttachment");
								}
							}
							// Children with any other name are not added but are still stepped
							// over here.
							this.AdvanceReader(subtree);
						}
						request.ItemIds = list.ToArray();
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
		private ItemIdReader itemIdReader;
		/// <summary>
		/// The results of both attachment readers are added to the same list, so both must produce
		/// values assignable to AttachmentBase.
		/// </summary>
		private ContactPhotoReader fileAttachmentReader;
		private ItemTypeReader itemAttachmentReader;
	}
}
