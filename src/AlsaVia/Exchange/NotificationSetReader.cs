/*
 * Reads one notification into an ExpressionNode: the subscription id, previous watermark and
 * more-events flag become scalar properties, and every event element is parsed by the reader for
 * its kind and appended to Children. Children and ChildKinds are parallel arrays, each event
 * adding one entry to both at the same index, so a consumer can tell which kind each child is.
 * Arrays already on the node are copied into the working lists and written back only after the
 * loop, so a second call adds to earlier results instead of replacing them.
 */
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange {
	class NotificationSetReader : ElementReader<ExpressionNode> {
		private MovedEventReader movedEventReader;
		private ItemChangeEventReader itemChangeEventReader;
		private WatermarkEventReader watermarkEventReader;
		private UnreadCountEventReader unreadCountEventReader;
		public NotificationSetReader(string elementName) : base(elementName) { }
		public static NotificationSetReader GetCachedReader(string elementName) {
			NotificationSetReader reader = ElementObjectRegistry.FindElement<NotificationSetReader>(elementName);
			if (reader == null) {
				reader = new NotificationSetReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, ExpressionNode node) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			// The node keeps its old arrays until the loop finishes, so an exception midway leaves
			// Children and ChildKinds as they were.
			List<ExpressionPart> list;
			if (node.Children == null) {
				list = new List<ExpressionPart>();
			} else {
				list = new List<ExpressionPart>(node.Children);
			}
			List<ItemsChoiceType> list2;
			if (node.ChildKinds == null) {
				list2 = new List<ItemsChoiceType>();
			} else {
				list2 = new List<ItemsChoiceType>(node.ChildKinds);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					switch (localName) {
						case "SubscriptionId":
							if (!reader.IsEmptyElement) {
								reader.Read();
								string value = reader.Value;
								node.Name = value;
							}
							break;
						case "PreviousWatermark":
							if (!reader.IsEmptyElement) {
								reader.Read();
								string value = reader.Value;
								node.Value = value;
							}
							break;
						// IsCaseSensitive is set only after Convert.ToBoolean succeeds, which
						// accepts true or false in any letter case and throws FormatException on
						// other text, so it records that MoreEvents was present.
						case "MoreEvents":
							if (!reader.IsEmptyElement) {
								reader.Read();
								string value = reader.Value;
								node.IsNegated = System.Convert.ToBoolean(value);
								node.IsCaseSensitive = true;
							}
							break;
						// Copied events share MovedEventReader with moved events; only the
						// ItemsChoiceType entry added afterwards keeps them apart.
						case "CopiedEvent":
							movedEventReader = MovedEventReader.GetCachedReader("CopiedEvent");
							list.Add(movedEventReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "CopiedEvent");
							list2.Add(ItemsChoiceType.CopiedEvent);
							break;
						// New mail, free/busy, created and deleted events all use
						// ItemChangeEventReader under their own element names, and only their
						// ChildKinds entry tells them apart.
						case "NewMailEvent":
							itemChangeEventReader = ItemChangeEventReader.GetCachedReader("NewMailEvent");
							list.Add(itemChangeEventReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "NewMailEvent");
							list2.Add(ItemsChoiceType.NewMailEvent);
							break;
						case "StatusEvent":
							watermarkEventReader = WatermarkEventReader.GetCachedReader("StatusEvent");
							list.Add(watermarkEventReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "StatusEvent");
							list2.Add(ItemsChoiceType.StatusEvent);
							break;
						case "FreeBusyChangedEvent":
							itemChangeEventReader = ItemChangeEventReader.GetCachedReader("FreeBusyChangedEvent");
							list.Add(itemChangeEventReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "FreeBusyChangedEvent");
							list2.Add(ItemsChoiceType.FreeBusyChangedEvent);
							break;
						case "CreatedEvent":
							itemChangeEventReader = ItemChangeEventReader.GetCachedReader("CreatedEvent");
							list.Add(itemChangeEventReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "CreatedEvent");
							list2.Add(ItemsChoiceType.CreatedEvent);
							break;
						case "DeletedEvent":
							itemChangeEventReader = ItemChangeEventReader.GetCachedReader("DeletedEvent");
							list.Add(itemChangeEventReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "DeletedEvent");
							list2.Add(ItemsChoiceType.DeletedEvent);
							break;
						case "MovedEvent":
							movedEventReader = MovedEventReader.GetCachedReader("MovedEvent");
							list.Add(movedEventReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "MovedEvent");
							list2.Add(ItemsChoiceType.MovedEvent);
							break;
						// Modified events go through UnreadCountEventReader, which adds
						// UnreadCount on top of the fields ItemChangeEventReader reads.
						case "ModifiedEvent":
							unreadCountEventReader = UnreadCountEventReader.GetCachedReader("ModifiedEvent");
							list.Add(unreadCountEventReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "ModifiedEvent");
							list2.Add(ItemsChoiceType.ModifiedEvent);
							break;
					}
				}
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
			// Both arrays are written back together so they keep the same length; one StatusEvent
			// followed by one CreatedEvent gives two Children and ChildKinds of StatusEvent,
			// CreatedEvent.
			node.Children = list.ToArray();
			node.ChildKinds = list2.ToArray();
		}
	}
}
