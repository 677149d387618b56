using AlsaVia.Exchange;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;

namespace AlsaVia.Net
{
	/// <summary>
	/// Microsoft Exchange message info.
	/// </summary>
	public class MsExchangeMessageInfo : MsExchangeItemInfo
	{
		private MsExchangeMessageType messageType;

		private MessageId messageId;

		private MailAddress sender;

		private MailAddress from;

		private MailAddressCollection to;

		private MailAddressCollection cc;

		private MailAddressCollection bcc;

		private MsExchangeMessageBody body;

		private bool isRead;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AlsaVia.Net.MsExchangeMessageInfo" /> class.
		/// </summary>
		/// <param name="item"><see cref="T:AlsaVia.Exchange.CalendarItemBase" />.</param>
		internal MsExchangeMessageInfo(CalendarItemBase item) : base(item)
		{
			if (item.GetType() == typeof(CalendarItemBase))
			{
				this.MessageType = MsExchangeMessageType.Message;
			}
			else if (item is DeferredItemState)
			{
				this.MessageType = MsExchangeMessageType.MeetingCancellation;
			}
			else if (item is ExpiringDeferredItemState)
			{
				this.MessageType = MsExchangeMessageType.MeetingResponse;
			}
			else if (!(item is CalendarEventRecord))
			{
				this.MessageType = MsExchangeMessageType.Unknown;
			}
			else
			{
				this.MessageType = MsExchangeMessageType.MeetingRequest;
			}
			// Sender and From are null when the source slot or its mailbox is missing; To, Cc and
			// Bcc are always collections, possibly empty.
			this.Sender = ToMailAddress(item.Start);
			this.From = ToMailAddress(item.End);
			this.To = ToMailAddressCollection(item.Organizer);
			this.Cc = ToMailAddressCollection(item.RequiredAttendees);
			this.Bcc = ToMailAddressCollection(item.OptionalAttendees);
			// IsOrganizerFlag marks whether the read value is present; without it the message
			// counts as unread.
			this.IsRead = (item.IsOrganizerFlag ? item.IsResponseRequestedFlag : false);
			// Body is null when the item carries no body preview.
			this.Body = (item.BodyPreview != null ? new MsExchangeMessageBody(item.BodyPreview.Content, ExchangeEnumMapper.ToBodyFormat(item.BodyPreview.BodyType)) : null);
			// MessageId stays null for a null or empty source string.
			if (!string.IsNullOrEmpty(item.AppointmentState))
			{
				this.MessageId = new MessageId(item.AppointmentState);
			}
			// These headers are appended after the IsDraft header the base constructor added; each
			// address header is added only when the value is present.
			if (this.Sender != null)
			{
				base.Headers.Add(new MimeHeader("Sender", this.Sender));
			}
			if (this.From != null)
			{
				base.Headers.Add(new MimeHeader("From", this.From));
			}
			// To, Cc and Bcc are never null here, so these headers are always added, even when
			// empty.
			if (this.To != null)
			{
				base.Headers.Add(new MimeHeader("To", this.To));
			}
			if (this.Cc != null)
			{
				base.Headers.Add(new MimeHeader("Cc", this.Cc));
			}
			if (this.Bcc != null)
			{
				base.Headers.Add(new MimeHeader("Bcc", this.Bcc));
			}
		}

		/// <summary>
		/// Used through Create for items that are not message-based; only the base fields are
		/// filled and MessageType is always Item.
		/// </summary>
		private MsExchangeMessageInfo(ItemBase item) : base(item)
		{
			this.MessageType = MsExchangeMessageType.Item;
		}

		/// <summary>
		/// Gets or sets the type of message.
		/// </summary>
		/// <value>The type of message.</value>
		public MsExchangeMessageType MessageType
		{
			get
			{
				return this.messageType;
			}
			private set
			{
				this.messageType = value;
			}
		}

		/// <summary>
		/// Gets or sets the message identifier.
		/// </summary>
		/// <value>The message identifier.</value>
		public MessageId MessageId
		{
			get
			{
				return this.messageId;
			}
			private set
			{
				this.messageId = value;
			}
		}

		/// <summary>
		/// Gets or sets the sender.
		/// </summary>
		/// <value>The sender.</value>
		public MailAddress Sender
		{
			get
			{
				return this.sender;
			}
			private set
			{
				this.sender = value;
			}
		}

		/// <summary>
		/// Gets or sets from.
		/// </summary>
		/// <value>From.</value>
		public MailAddress From
		{
			get
			{
				return this.from;
			}
			private set
			{
				this.from = value;
			}
		}

		/// <summary>
		/// Gets or sets to.
		/// </summary>
		/// <value>To.</value>
		public MailAddressCollection To
		{
			get
			{
				return this.to;
			}
			private set
			{
				this.to = value;
			}
		}

		/// <summary>
		/// Gets or sets the cc.
		/// </summary>
		/// <value>The cc.</value>
		public MailAddressCollection Cc
		{
			get
			{
				return this.cc;
			}
			private set
			{
				this.cc = value;
			}
		}

		/// <summary>
		/// Gets or sets the bcc.
		/// </summary>
		/// <value>The bcc.</value>
		public MailAddressCollection Bcc
		{
			get
			{
				return this.bcc;
			}
			private set
			{
				this.bcc = value;
			}
		}

		/// <summary>
		/// Gets or sets the body.
		/// </summary>
		/// <value>The body.</value>
		public MsExchangeMessageBody Body
		{
			get
			{
				return this.body;
			}
			private set
			{
				this.body = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is read.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is read; otherwise, <c>false</c>.
		/// </value>
		public bool IsRead
		{
			get
			{
				return this.isRead;
			}
			private set
			{
				this.isRead = value;
			}
		}

		private static MailAddress ToMailAddress(TimePoint timePoint)
		{
			if (timePoint == null)
			{
				return null;
			}
			MailboxAddress mailbox = timePoint.Mailbox;
			return ToMailAddress(mailbox);
		}

		private static MailAddress ToMailAddress(MailboxAddress mailbox)
		{
			if (mailbox == null)
			{
				return null;
			}
			return new MailAddress(mailbox.Email, mailbox.Name);
		}

		/// <summary>
		/// Null entries in the array are skipped, so the result may hold fewer addresses than the
		/// input.
		/// </summary>
		private static MailAddressCollection ToMailAddressCollection(MailboxAddress[] mailboxes)
		{
			MailAddressCollection mailAddresses = new MailAddressCollection();
			if (mailboxes != null)
			{
				foreach (MailboxAddress mailbox in mailboxes)
				{
					MailAddress mailAddress = ToMailAddress(mailbox);
					// The cast to object compares by reference, so any overloaded equality on
					// MailAddress is not used.
					if ((object)mailAddress != null)
					{
						mailAddresses.Add(mailAddress);
					}
				}
			}
			return mailAddresses;
		}

		internal static MsExchangeMessageInfo Create(ItemBase item)
		{
			CalendarItemBase message = item as CalendarItemBase;
			return message != null ? new MsExchangeMessageInfo(message) : new MsExchangeMessageInfo(item);
		}
	}
}
