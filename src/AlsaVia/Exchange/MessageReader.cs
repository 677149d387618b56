/*
 * Fills a CalendarItemBase from a message element by switching on each child's local name. Sender,
 * From, ReceivedBy and ReceivedRepresenting are read through a SingleRecipientReader;
 * ToRecipients, CcRecipients, BccRecipients and ReplyTo are collected into MailboxAddress arrays
 * through EmailAddressParser; ApprovalRequestData, VotingInformation and ReminderMessageData go to
 * their own readers. Plain text children are converted and stored directly, booleans with a
 * companion flag set true. Unmatched names go to an ItemInfoDeserializer; ReferenceItemReader
 * reaches this reader for names it does not handle.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace AlsaVia.Exchange
{
	internal class MessageReader : ElementReader<CalendarItemBase>
	{
		/// <summary>
		/// Fetched once at construction with a null name and used for the default case; the other
		/// sub-readers are looked up by element name each time their case runs.
		/// </summary>
		private ItemInfoDeserializer itemReader;

		/// <summary>
		/// Holds whichever SingleRecipientReader was fetched last; each single-recipient case
		/// reassigns it, looked up under that case's own element name.
		/// </summary>
		private SingleRecipientReader recipientReader;

		/// <summary>
		/// Reassigned with the Mailbox reader inside the recipient-list loops before each parsed
		/// address is added.
		/// </summary>
		private EmailAddressParser addressParser;

		private ApprovalRequestDataReader approvalReader;

		private VotingInformationReader votingReader;

		private ReminderMessageDataReader reminderReader;

		public MessageReader (string name) : base (name)
		{
			this.itemReader = ItemInfoDeserializer.GetInstance(null);
		}

		public static MessageReader GetOrCreate(string name)
		{
			MessageReader messageReader = ElementObjectRegistry.FindElement<MessageReader>(name);
			if (messageReader == null)
			{
				messageReader = new MessageReader(name);
				ElementObjectRegistry.RegisterElement(messageReader);
			}
			return messageReader;
		}

		public override void ReadContent(XmlReader reader, CalendarItemBase item)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "Sender":
							this.recipientReader = SingleRecipientReader.GetOrCreate("Sender");
							// Sender is read into Start, From into End, ReceivedBy into
							// OriginalStart and ReceivedRepresenting into RecurrenceEnd;
							// ReadSubtree confines the nested reader to this element, then
							// SkipAttributesOfElement runs with the same name on the outer reader.
							item.Start = this.recipientReader.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "Sender");
							break;
						case "ToRecipients":
						{
							// The list cases share one pattern: a subtree reader walks the
							// children while HasMoreContent reports more, Mailbox children are
							// parsed from their own nested subtree and added, and AdvanceReader
							// steps the subtree on every pass, including passes over other nodes.
							XmlReader subtree = reader.ReadSubtree();
							List<MailboxAddress> mailboxes = new List<MailboxAddress>();
							while (this.HasMoreContent(subtree))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									string childName = subtree.LocalName;
									if (childName != null && childName == "Mailbox")
									{
										this.addressParser = EmailAddressParser.GetOrCreate("Mailbox");
										mailboxes.Add(this.addressParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "Mailbox");
									}
								}
								this.AdvanceReader(subtree);
							}
							// The array is built after the loop, so a list with no Mailbox
							// children gives a zero-length array rather than null; the same holds
							// for RequiredAttendees, OptionalAttendees and Delegates.
							item.Organizer = mailboxes.ToArray();
							break;
						}
						case "CcRecipients":
						{
							XmlReader subtree = reader.ReadSubtree();
							List<MailboxAddress> mailboxes = new List<MailboxAddress>();
							while (this.HasMoreContent(subtree))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									string childName = subtree.LocalName;
									if (childName != null && childName == "Mailbox")
									{
										this.addressParser = EmailAddressParser.GetOrCreate("Mailbox");
										mailboxes.Add(this.addressParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "Mailbox");
									}
								}
								this.AdvanceReader(subtree);
							}
							item.RequiredAttendees = mailboxes.ToArray();
							break;
						}
						case "BccRecipients":
						{
							XmlReader subtree = reader.ReadSubtree();
							List<MailboxAddress> mailboxes = new List<MailboxAddress>();
							while (this.HasMoreContent(subtree))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									string childName = subtree.LocalName;
									if (childName != null && childName == "Mailbox")
									{
										this.addressParser = EmailAddressParser.GetOrCreate("Mailbox");
										mailboxes.Add(this.addressParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "Mailbox");
									}
								}
								this.AdvanceReader(subtree);
							}
							item.OptionalAttendees = mailboxes.ToArray();
							break;
						}
						case "IsReadReceiptRequested":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								// IsReadReceiptRequested feeds IsAllDayEvent and marks IsMeeting
								// true; the flag is set only when a value was read, so an empty
								// element leaves both untouched.
								item.IsAllDayEvent = Convert.ToBoolean(value);
								item.IsMeeting = true;
							}
							break;
						case "IsDeliveryReceiptRequested":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								item.IsCancelled = Convert.ToBoolean(value);
								item.IsRecurring = true;
							}
							break;
						case "ConversationIndex":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								// ConversationIndex arrives base64-encoded;
								// Convert.FromBase64String decodes it into the byte array stored
								// in MeetingTimeZone, so "AQID" gives the three bytes 1, 2, 3, and
								// malformed text throws FormatException.
								item.MeetingTimeZone = Convert.FromBase64String(value);
							}
							break;
						case "ConversationTopic":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								item.Location2 = value;
							}
							break;
						case "From":
							this.recipientReader = SingleRecipientReader.GetOrCreate("From");
							item.End = this.recipientReader.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "From");
							break;
						case "InternetMessageId":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								// InternetMessageId text is stored unchanged in AppointmentState,
								// as References text is in UID; neither is converted.
								item.AppointmentState = value;
							}
							break;
						case "IsRead":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								item.IsResponseRequestedFlag = Convert.ToBoolean(value);
								item.IsOrganizerFlag = true;
							}
							break;
						case "IsResponseRequested":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								item.IsDelegated = Convert.ToBoolean(value);
								item.IsFreeBusyVisible = true;
							}
							break;
						case "References":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								item.UID = value;
							}
							break;
						case "ReplyTo":
						{
							XmlReader subtree = reader.ReadSubtree();
							List<MailboxAddress> mailboxes = new List<MailboxAddress>();
							while (this.HasMoreContent(subtree))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									string childName = subtree.LocalName;
									if (childName != null && childName == "Mailbox")
									{
										this.addressParser = EmailAddressParser.GetOrCreate("Mailbox");
										mailboxes.Add(this.addressParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "Mailbox");
									}
								}
								this.AdvanceReader(subtree);
							}
							item.Delegates = mailboxes.ToArray();
							break;
						}
						case "ReceivedBy":
							this.recipientReader = SingleRecipientReader.GetOrCreate("ReceivedBy");
							item.OriginalStart = this.recipientReader.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "ReceivedBy");
							break;
						case "ReceivedRepresenting":
							this.recipientReader = SingleRecipientReader.GetOrCreate("ReceivedRepresenting");
							item.RecurrenceEnd = this.recipientReader.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "ReceivedRepresenting");
							break;
						case "ApprovalRequestData":
							this.approvalReader = ApprovalRequestDataReader.GetOrCreate("ApprovalRequestData");
							// Each of these three nested blocks gets a reader looked up by its
							// element name, and CreateAndRead on the subtree fills Reminder2,
							// ResponseOptions or Timezone respectively.
							item.Reminder2 = this.approvalReader.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "ApprovalRequestData");
							break;
						case "VotingInformation":
							this.votingReader = VotingInformationReader.GetOrCreate("VotingInformation");
							item.ResponseOptions = this.votingReader.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "VotingInformation");
							break;
						case "ReminderMessageData":
							this.reminderReader = ReminderMessageDataReader.GetOrCreate("ReminderMessageData");
							item.Timezone = this.reminderReader.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "ReminderMessageData");
							break;
						default:
							// Names not matched above, including unknown ones, reach the
							// ItemInfoDeserializer with the same reader and item.
							this.itemReader.ReadContent(reader, item);
							break;
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
