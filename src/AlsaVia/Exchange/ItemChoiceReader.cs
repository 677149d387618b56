/*
 * Reads an element that holds one item of any of eleven kinds into a FieldGrouping. The child's
 * local name selects a reader, which parses that child's subtree, and the result is stored in
 * target.Field. Names outside the eleven go to the ItemBaseReader with the same target. If more
 * than one item child is present, each overwrites target.Field, so the last one is kept.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemChoiceReader : ElementReader <FieldGrouping>
	{
		/// <summary>
		/// Set once in the constructor as the fallback. The eleven item reader fields are refetched
		/// each time their case runs.
		/// </summary>
		private ItemBaseReader itemBaseReader;
		private TaskReader taskReader;
		private ConversationReader2 conversationReader;
		private ItemInfoDeserializer itemInfoDeserializer;
		private AppointmentReader appointmentReader;
		private MessageReader messageReader;
		/// <summary>
		/// The mapping from element name to reader comes from the switch, not from the class names:
		/// PostItem goes to ConversationReader2, MeetingCancellation to AppointmentReader,
		/// DistributionList to ContactReader3 and MeetingResponse to MeetingProposalReader.
		/// </summary>
		private CalendarItemReader2 calendarItemReader;
		private ContactReader contactReader;
		private ContactReader3 distributionListReader;
		private MeetingMessageReader meetingMessageReader;
		private MeetingRequestReader meetingRequestReader;
		private MeetingProposalReader meetingProposalReader;

		public ItemChoiceReader (string localName) : base(localName)
		{
			this.itemBaseReader = ItemBaseReader.GetCachedItemBaseReader (null);
		}
		
		/// <summary>
		/// Returns the reader registered for localName, and builds and registers one only when the
		/// lookup gives null.
		/// </summary>
		public static ItemChoiceReader GetCachedItemChoiceReader (string localName)
		{
			ItemChoiceReader instance = ElementObjectRegistry.FindElement<ItemChoiceReader>(localName);
			if (instance == null) {
				instance = new ItemChoiceReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader xmlReader, FieldGrouping target)
		{
			// One extra AdvanceReader step is taken before the loop when ReadUntilElement returns
			// true.
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					switch (xmlReader.LocalName) {
						case "Task":
							this.taskReader = TaskReader.GetInstance ("Task");
							// ReadSubtree limits the item reader to this child, so it stops at the
							// child's end tag.
							target.Field = this.taskReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "Task");
							break;
						case "PostItem":
							this.conversationReader = ConversationReader2.GetInstance ("PostItem");
							target.Field = this.conversationReader.CreateAndRead (xmlReader.ReadSubtree ());
							this.SkipAttributesOfElement (xmlReader, "PostItem");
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
						case "Message":
							this.messageReader = MessageReader.GetOrCreate ("Message");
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
						default:
							// Any other name, attributes included, is handed to the base reader
							// with this same target.
							this.itemBaseReader.ReadContent (xmlReader, target);
							break;
					}
				}
				// Advances only when this reader has an element name, then repeats while
				// CanReadElement allows.
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
