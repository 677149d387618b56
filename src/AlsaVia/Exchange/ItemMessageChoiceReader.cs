/*
 * Same eleven-way item dispatch as ItemChoiceReader, but it writes into a RangeGrouping and checks
 * the names in another order. Since the local names are distinct, the order does not change which
 * reader is chosen. The matched child's subtree is parsed by its reader into target.Field, and a
 * later item child replaces an earlier one. Unmatched nodes go to the ItemBaseReader with the same
 * target.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemMessageChoiceReader : ElementReader <RangeGrouping>
	{
		/// <summary>
		/// Fallback reader fetched under a null name in the constructor. The other reader fields
		/// are refetched per case and stay null until their element appears.
		/// </summary>
		private ItemBaseReader itemBaseReader;
		private MessageReader messageReader;
		private CalendarItemReader2 calendarItemReader;
		private ContactReader contactReader;
		private ContactReader3 distributionListReader;
		private ItemInfoDeserializer itemInfoDeserializer;
		private AppointmentReader appointmentReader;
		private MeetingMessageReader meetingMessageReader;
		private MeetingRequestReader meetingRequestReader;
		private MeetingProposalReader meetingProposalReader;
		private ConversationReader2 conversationReader;
		private TaskReader taskReader;

		public ItemMessageChoiceReader (string localName) : base (localName)
		{
			this.itemBaseReader = ItemBaseReader.GetCachedItemBaseReader (null);
		}
		
		/// <summary>
		/// Cached per local name in ElementObjectRegistry, and built only when the lookup returns
		/// null.
		/// </summary>
		public static ItemMessageChoiceReader GetCachedItemMessageChoiceReader (string localName)
		{
			ItemMessageChoiceReader instance = ElementObjectRegistry.FindElement<ItemMessageChoiceReader>(localName);
			if (instance == null) {
				instance = new ItemMessageChoiceReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader xmlReader, RangeGrouping target)
		{
			// When ReadUntilElement returns true, the reader advances once more before
			// dispatching.
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				// Attributes are dispatched by local name just like elements.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					switch (xmlReader.LocalName) {
						case "Message":
							this.messageReader = MessageReader.GetOrCreate ("Message");
							// The subtree covers only this child, so the Message reader cannot
							// read past it.
							target.Field = this.messageReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "Message");
							break;
						case "CalendarItem":
							this.calendarItemReader = CalendarItemReader2.GetInstance ("CalendarItem");
							target.Field = this.calendarItemReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "CalendarItem");
							break;
						case "Contact":
							this.contactReader = ContactReader.GetOrCreate ("Contact");
							target.Field = this.contactReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "Contact");
							break;
						case "DistributionList":
							this.distributionListReader = ContactReader3.GetOrCreate ("DistributionList");
							target.Field = this.distributionListReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "DistributionList");
							break;
						case "Item":
							this.itemInfoDeserializer = ItemInfoDeserializer.GetInstance ("Item");
							target.Field = this.itemInfoDeserializer.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "Item");
							break;
						case "MeetingCancellation":
							this.appointmentReader = AppointmentReader.GetInstance ("MeetingCancellation");
							target.Field = this.appointmentReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "MeetingCancellation");
							break;
						case "MeetingMessage":
							this.meetingMessageReader = MeetingMessageReader.GetOrCreate ("MeetingMessage");
							target.Field = this.meetingMessageReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "MeetingMessage");
							break;
						case "MeetingRequest":
							this.meetingRequestReader = MeetingRequestReader.GetInstance ("MeetingRequest");
							target.Field = this.meetingRequestReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "MeetingRequest");
							break;
						case "MeetingResponse":
							this.meetingProposalReader = MeetingProposalReader.GetInstance ("MeetingResponse");
							target.Field = this.meetingProposalReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "MeetingResponse");
							break;
						case "PostItem":
							// PostItem is parsed by ConversationReader2 here as well.
							this.conversationReader = ConversationReader2.GetInstance ("PostItem");
							target.Field = this.conversationReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "PostItem");
							break;
						case "Task":
							this.taskReader = TaskReader.GetInstance ("Task");
							target.Field = this.taskReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "Task");
							break;
						default:
							// The base reader gets the same RangeGrouping, which it accepts as a
							// GroupingBase.
							this.itemBaseReader.ReadContent (xmlReader, target);
							break;
					}
				}
				// The step after each node runs only for a reader with an element name, and the
				// loop goes on while CanReadElement allows.
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
