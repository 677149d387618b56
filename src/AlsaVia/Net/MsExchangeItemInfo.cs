using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using AlsaVia.Exchange;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;

namespace AlsaVia.Net
{
	/// <summary>
	/// Microsoft Exchange item info.
	/// </summary>
	public class MsExchangeItemInfo
	{
		private ItemBase item;

		private MsExchangeItemId id;

		private MsExchangeItemType itemType;

		private string exchangeClass;

		private int size;

		private string subject;

		private DateTime sentDate;

		private DateTime receivedDate;

		private DateTime createdDate;

		private bool isDraft;

		private MessageIdCollection inReplyTo;

		private MailPriority priority;

		private MsExchangeFlag flag;

		private MsExchangeCategoryCollection categories;

		private bool hasAttachments;

		private IList<MsExchangeAttachmentInfo> attachments;

		private MimeHeaderCollection headers;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AlsaVia.Net.MsExchangeItemInfo" /> class.
		/// </summary>
		/// <param name="item"><see cref="T:AlsaVia.Exchange.ItemBase" />.</param>
		internal MsExchangeItemInfo(ItemBase item)
		{
			// The constructor copies every value out of the wrapped item once, so later changes to
			// that item are not seen through these properties; only ToXml reads the item again.
			MimeMessage mimeMessage;
			MimeHeaderCollection headers;
			this.item = item;
			// The order of the type tests matters when one class derives from another: the first
			// matching test wins, and any type not listed becomes Unknown.
			if (item is CalendarItem2)
			{
				this.ItemType = MsExchangeItemType.CalendarItem;
			}
			else if (item is ContactItem2)
			{
				this.ItemType = MsExchangeItemType.Contact;
			}
			else if (item is ContactRecord)
			{
				this.ItemType = MsExchangeItemType.DistributionList;
			}
			else if (item is CalendarItemBase)
			{
				this.ItemType = MsExchangeItemType.Message;
			}
			else if (item is BinaryAttachmentRecord)
			{
				this.ItemType = MsExchangeItemType.Post;
			}
			else if (!(item is TaskRecord))
			{
				this.ItemType = MsExchangeItemType.Unknown;
			}
			else
			{
				this.ItemType = MsExchangeItemType.Task;
			}
			// With no Sender the Id stays null, so callers must allow for an item without an
			// identifier.
			if (item.Sender != null)
			{
				this.Id = new MsExchangeItemId(item.Sender.Name, item.Sender.Address);
			}
			this.ExchangeClass = item.Subject;
			// Each Has flag guards its value; a missing size becomes 0 and a missing date becomes
			// DateTime.MinValue rather than null.
			this.Size = (item.HasSize ? item.Size : 0);
			this.Subject = item.Body;
			this.SentDate = (item.HasDateCreated ? item.DateCreated : DateTime.MinValue);
			this.ReceivedDate = (item.HasDateSent ? item.DateSent : DateTime.MinValue);
			this.CreatedDate = (item.HasDateModified ? item.DateModified : DateTime.MinValue);
			// HasAttachments is taken from the item's own field, gated by IsFromMe, and is never
			// worked out from the Attachments list built below.
			this.HasAttachments = (item.IsFromMe ? item.HasAttachments : false);
			this.IsDraft = (item.IsReplyRequested ? item.IsResponseRequested : false);
			// Without an importance value the priority falls back to Normal.
			this.Priority = (item.HasImportance ? ExchangeEnumMapper.ToMailPriority(item.Importance) : MailPriority.Normal);
			// Categories is always a non-null collection, empty when the item has none.
			MsExchangeCategoryCollection msExchangeCategoryCollection = new MsExchangeCategoryCollection();
			if (item.Categories != null)
			{
				msExchangeCategoryCollection.AddRange(item.Categories);
			}
			this.Categories = msExchangeCategoryCollection;
			// InReplyTo is always non-null and holds at most one id; a null or empty source string
			// leaves it empty.
			this.InReplyTo = new MessageIdCollection();
			if (!string.IsNullOrEmpty(item.InReplyTo))
			{
				this.InReplyTo.Add(new MessageId(item.InReplyTo));
			}
			// Attachments is always a non-null list, empty when the item has no attachments.
			List<MsExchangeAttachmentInfo> msExchangeAttachmentInfos = new List<MsExchangeAttachmentInfo>();
			if (item.Attachments != null && item.Attachments.Length > 0)
			{
				for (int i = 0; i < item.Attachments.Length; i++)
				{
					msExchangeAttachmentInfos.Add(new MsExchangeAttachmentInfo(item.Attachments[i]));
				}
			}
			this.Attachments = msExchangeAttachmentInfos;
			if (item.Properties != null && item.Properties.Length > 0)
			{
				// Only the first property whose tag matches the flag property is used; the loop
				// stops there, and any later matches are ignored.
				ExtendedPropertyPath flagProperty = MsExchangeFlag.BuildFlagDefinition();
				RuleCondition[] properties = item.Properties;
				int index = 0;
				while (index < properties.Length)
				{
					RuleCondition property = properties[index];
					if (property.Property.PropertyTag != flagProperty.PropertyTag)
					{
						index++;
					}
					else
					{
						// The value must be a string holding an integer; any other type or text
						// makes the cast or int.Parse throw. With no match, Flag stays null.
						this.Flag = new MsExchangeFlag((MsExchangeFlagStatus)int.Parse((string)property.Value));
						break;
					}
				}
			}
			// The headers come from a fresh MimeMessage so the collection has the usual header
			// handling; only the collection is kept.
			mimeMessage = new MimeMessage();
			headers = mimeMessage.Headers;
			if (item.Recurrence != null)
			{
				foreach (NameValuePair header in item.Recurrence)
				{
					headers.Add(header.Name, header.Value);
				}
			}
			// IsDraft is always added last, after any copied pairs, as the text "True" or "False".
			headers.Add("IsDraft", this.IsDraft.ToString());
			this.Headers = headers;
		}

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public MsExchangeItemId Id
		{
			get
			{
				return this.id;
			}
			private set
			{
				this.id = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of item.
		/// </summary>
		/// <value>The type of item.</value>
		public MsExchangeItemType ItemType
		{
			get
			{
				return this.itemType;
			}
			private set
			{
				this.itemType = value;
			}
		}

		/// <summary>
		/// Gets or sets the exchange class.
		/// </summary>
		/// <value>The exchange class.</value>
		public string ExchangeClass
		{
			get
			{
				return this.exchangeClass;
			}
			private set
			{
				this.exchangeClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the size.
		/// </summary>
		/// <value>The size.</value>
		public int Size
		{
			get
			{
				return this.size;
			}
			private set
			{
				this.size = value;
			}
		}

		/// <summary>
		/// Gets or sets the subject.
		/// </summary>
		/// <value>The subject.</value>
		public string Subject
		{
			get
			{
				return this.subject;
			}
			private set
			{
				this.subject = value;
			}
		}

		/// <summary>
		/// Gets or sets the sent date.
		/// </summary>
		/// <value>The sent date.</value>
		public DateTime SentDate
		{
			get
			{
				return this.sentDate;
			}
			private set
			{
				this.sentDate = value;
			}
		}

		/// <summary>
		/// Gets or sets the received date.
		/// </summary>
		/// <value>The received date.</value>
		public DateTime ReceivedDate
		{
			get
			{
				return this.receivedDate;
			}
			private set
			{
				this.receivedDate = value;
			}
		}

		/// <summary>
		/// Gets or sets the created date.
		/// </summary>
		/// <value>
		/// The created date.
		/// </value>
		public DateTime CreatedDate
		{
			get
			{
				return this.createdDate;
			}
			private set
			{
				this.createdDate = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is draft.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is draft; otherwise, <c>false</c>.
		/// </value>
		public bool IsDraft
		{
			get
			{
				return this.isDraft;
			}
			private set
			{
				this.isDraft = value;
			}
		}

		/// <summary>
		/// Gets or sets the in reply to.
		/// </summary>
		/// <value>The in reply to.</value>
		public MessageIdCollection InReplyTo
		{
			get
			{
				return this.inReplyTo;
			}
			private set
			{
				this.inReplyTo = value;
			}
		}

		/// <summary>
		/// Gets or sets the priority.
		/// </summary>
		/// <value>The priority.</value>
		public MailPriority Priority
		{
			get
			{
				return this.priority;
			}
			private set
			{
				this.priority = value;
			}
		}

		/// <summary>
		/// Gets or sets the flag.
		/// </summary>
		/// <value>The flag.</value>
		public MsExchangeFlag Flag
		{
			get
			{
				return this.flag;
			}
			private set
			{
				this.flag = value;
			}
		}

		/// <summary>
		/// Gets or sets the category collection.
		/// </summary>
		/// <value>The category collection.</value>
		public MsExchangeCategoryCollection Categories
		{
			get
			{
				return this.categories;
			}
			private set
			{
				this.categories = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance has attachments.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance has attachments; otherwise, <c>false</c>.
		/// </value>
		public bool HasAttachments
		{
			get
			{
				return this.hasAttachments;
			}
			private set
			{
				this.hasAttachments = value;
			}
		}

		/// <summary>
		/// Gets or sets the attachments.
		/// </summary>
		/// <value>The attachments.</value>
		public IList<MsExchangeAttachmentInfo> Attachments
		{
			get
			{
				return this.attachments;
			}
			private set
			{
				this.attachments = value;
			}
		}

		/// <summary>
		/// Gets or sets the headers.
		/// </summary>
		/// <value>The headers.</value>
		public MimeHeaderCollection Headers
		{
			get
			{
				return this.headers;
			}
			private set
			{
				this.headers = value;
			}
		}

		/// <summary>
		/// To xml string.
		/// </summary>
		/// <returns>Xml string.</returns>
		public string ToXml()
		{
			// Writes only the item's content without an XML declaration, so the result can be
			// embedded in another document.
			StringBuilder stringBuilder = new StringBuilder();
			XmlWriterSettings xmlWriterSetting = new XmlWriterSettings()
			{
				Encoding = new UTF8Encoding(false),
				OmitXmlDeclaration = true,
				Indent = true
			};
			using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder, xmlWriterSetting))
			{
				// The serializer is chosen from the runtime type of the stored item, so derived
				// item types get their own element layout.
				ElementSerializerBase serializer = SoapEnvelopeWriter.GetSerializer(this.item.GetType());
				serializer.WriteContent(xmlWriter, this.item);
			}
			return stringBuilder.ToString();
		}
	}
}
