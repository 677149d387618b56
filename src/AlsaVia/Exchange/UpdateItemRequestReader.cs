/*
 * Fills an UpdateItemRequest from XML by switching on each top-level element's local name. It
 * reads a saved-item folder, a list of ItemChange entries, three text settings passed to their
 * type parsers, and one boolean, and sends any other name to the shared ReaderBase. Three cases
 * also set a second request flag to true whenever their element is present.
 */
namespace AlsaVia.Exchange {
	using System;
	using System.Xml;
	using System.Collections.Generic;

	internal class UpdateItemRequestReader : ElementReader<UpdateItemRequest> {
		private ReaderBase baseReader;

		private FolderTargetReader folderReader;
		private ItemChangeParser itemChangeReader;

		public UpdateItemRequestReader(String elementName) : base(elementName) {
			// The fallback reader is fetched once per instance and receives every element name the
			// switch does not list.
			baseReader =  ReaderBase.GetOrCreate(null);
		}

		new public static UpdateItemRequestReader GetInstance(String elementName) {
			UpdateItemRequestReader instance =  ElementObjectRegistry.FindElement<UpdateItemRequestReader>(elementName);
			if (instance == null) {
				instance =  new UpdateItemRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		override public void ReadContent(XmlReader reader, UpdateItemRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					switch (reader.LocalName) {
						case "SavedItemFolderId":
						folderReader =  FolderTargetReader.GetCached("SavedItemFolderId");
						request.ParentFolder = folderReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "SavedItemFolderId");
						break;

						case "ItemChanges":
						XmlReader changesReader = reader.ReadSubtree();
						// Only ItemChange children are read, in document order. The resulting
						// array replaces any earlier ItemChanges value.
						List<GroupingSpec> changes =  new List<GroupingSpec>();
						while (HasMoreContent(changesReader)) {
							if (reader.NodeType == XmlNodeType.Element) {
								String changeName = changesReader.LocalName;
								if (changeName == "ItemChange") {
									itemChangeReader =  ItemChangeParser.GetOrCreate("ItemChange");
									changes.Add(itemChangeReader.CreateAndRead(changesReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "ItemChange");
								}
							}
							AdvanceReader(changesReader);
						}
						request.ItemChanges = changes.ToArray();
						break;

						case "ConflictResolution":
						String conflictResolution = reader.ReadContentAsString();
						request.ConflictResolution = ConflictResolutionTypeParser.Parse(conflictResolution);
						break;

						case "MessageDisposition":
						String messageDisposition = reader.ReadContentAsString();
						request.MessageDisposition = MessageDispositionTypeParser.Parse(messageDisposition);
						// SuppressReadReceipts is set to true on any MessageDisposition element,
						// whatever value was parsed.
						request.SuppressReadReceipts = true;
						break;

						case "SendMeetingInvitationsOrCancellations":
						String sendUpdates = reader.ReadContentAsString();
						request.SendUpdates = CalendarItemUpdateOperationTypeParser.Parse(sendUpdates);
						// SaveCopy likewise becomes true on any
						// SendMeetingInvitationsOrCancellations element.
						request.SaveCopy = true;
						break;

						case "SuppressReadReceipts":
						// The boolean goes to ShowDialog, and AutoResolve is set to true. The
						// content is read with xs:boolean rules, so "1" and "0" are accepted as
						// well as "true" and "false".
						request.ShowDialog = reader.ReadContentAsBoolean();
						request.AutoResolve = true;
						break;

						default:
						baseReader.ReadCommonElement(reader, request);
						break;
					}
				}
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
		}
	}
}
