/*
 * Fills an UpdateItemsRequest from XML by local name: an ItemId element, an Updates list of field
 * changes, an Attachments list and a MakeItemImmutable flag. Other elements go to the shared
 * ReaderBase. For list elements, the code opens a subtree reader and passes each recognised child
 * to a named child reader. The results are collected in document order, and only then is the array
 * stored on the request.
 */
namespace AlsaVia.Exchange {
	using System;
	using System.Xml;
	using System.Collections.Generic;

	internal class ItemAndAttachmentsReader : ElementReader<UpdateItemsRequest> {
		private ReaderBase baseReader;

		private ItemIdReader itemIdReader;
		private ItemChoiceReader appendFieldReader;
		private ItemPassthroughReader deleteFieldReader;
		private ItemMessageChoiceReader setFieldReader;
		private ItemTypeReader itemAttachmentReader;
		private ContactPhotoReader fileAttachmentReader;

		public ItemAndAttachmentsReader(String elementName) : base(elementName) {
			// The fallback reader is fetched once per instance and shared by every element this
			// reader does not recognise.
			baseReader =  ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// A reader is created and registered only when the registry has none for this name;
		/// otherwise the registered one is returned.
		/// </summary>
		new public static ItemAndAttachmentsReader GetInstance(String elementName) {
			ItemAndAttachmentsReader instance =  ElementObjectRegistry.FindElement<ItemAndAttachmentsReader>(elementName);
			if (instance == null) {
				instance =  new ItemAndAttachmentsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		override public void ReadContent(XmlReader reader, UpdateItemsRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					String localName = reader.LocalName;
					if (localName == "ItemId") {
						itemIdReader =  ItemIdReader.GetInstance("ItemId");
						// A single ItemId is stored in ItemChanges, and a second ItemId element
						// overwrites it.
						request.ItemChanges = itemIdReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "ItemId");
					} else if (localName == "Updates") {
						XmlReader updatesReader = reader.ReadSubtree();
						List<GroupingBase> updates =  new List<GroupingBase>();
						// Append, delete and set field changes are collected into one GroupingBase
						// list in document order and stored in ItemIds. Other child names are
						// stepped over without being added.
						while (HasMoreContent(updatesReader)) {
							if (reader.NodeType == XmlNodeType.Element) {
								String updateName = updatesReader.LocalName;
								if (updateName == "AppendToItemField") {
									appendFieldReader =  ItemChoiceReader.GetCachedItemChoiceReader("AppendToItemField");
									updates.Add(appendFieldReader.CreateAndRead(updatesReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "AppendToItemField");
								} else if (updateName == "DeleteItemField") {
									deleteFieldReader =  ItemPassthroughReader.GetCachedItemPassthroughReader("DeleteItemField");
									updates.Add(deleteFieldReader.CreateAndRead(updatesReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "DeleteItemField");
								} else if (updateName == "SetItemField") {
									setFieldReader =  ItemMessageChoiceReader.GetCachedItemMessageChoiceReader("SetItemField");
									updates.Add(setFieldReader.CreateAndRead(updatesReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "SetItemField");
								}
							}
							AdvanceReader(updatesReader);
						}
						request.ItemIds = updates.ToArray();
					} else if (localName == "Attachments") {
						XmlReader attachmentsReader = reader.ReadSubtree();
						List<AttachmentBase> attachments =  new List<AttachmentBase>();
						// ItemAttachment and FileAttachment children are gathered the same way and
						// stored in ItemShape as an AttachmentBase array that replaces any earlier
						// one.
						while (HasMoreContent(attachmentsReader)) {
							if (reader.NodeType == XmlNodeType.Element) {
								String attachmentName = attachmentsReader.LocalName;
								if (attachmentName == "ItemAttachment") {
									itemAttachmentReader =  ItemTypeReader.GetInstance("ItemAttachment");
									attachments.Add(itemAttachmentReader.CreateAndRead(attachmentsReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "ItemAttachment");
								} else if (attachmentName == "FileAttachment") {
									fileAttachmentReader =  ContactPhotoReader.GetInstance("FileAttachment");
									attachments.Add(fileAttachmentReader.CreateAndRead(attachmentsReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "FileAttachment");
								}
							}
							AdvanceReader(attachmentsReader);
						}
						request.ItemShape = attachments.ToArray();
					} else if (localName == "MakeItemImmutable") {
						// An empty element such as <MakeItemImmutable/> has no text node to read,
						// so neither ConflictCheck nor SuppressReadReceipts is touched.
						if (!reader.IsEmptyElement) {
							// Read moves onto the first child node, normally the text, and its
							// Value is then converted. For example, "false" gives ConflictCheck
							// false. Text that is not true or false in some letter case, such as
							// "1", makes Convert.ToBoolean throw a FormatException.
							reader.Read();
							String value = reader.Value;
							request.ConflictCheck = Convert.ToBoolean(value);
							// SuppressReadReceipts becomes true whenever a non-empty
							// MakeItemImmutable is read, whatever its value.
							request.SuppressReadReceipts = true;
						}
					} else {
						baseReader.ReadCommonElement(reader, request);
					}
				}
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
		}
	}
}
