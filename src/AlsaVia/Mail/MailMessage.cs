using System;
using System.Collections.Generic;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using MK = MimeKit;

namespace AlsaVia.Mail
{
	/// <summary>Priority of a mail message.</summary>
	public enum MailPriority
	{
		Normal = 0,
		Low = 1,
		High = 2,
	}

	/// <summary>
	/// A mail message seen as addresses, subject, text and HTML bodies and attachments. Made from a
	/// MimeMessage and turned back into one by ToMimeMessage; headers it does not show (Reply-To,
	/// References, X-…) and the attachments are carried over unchanged.
	/// </summary>
	public class MailMessage
	{
		private static readonly string[] OwnHeaders = { "From", "To", "Cc", "Bcc", "Subject", "Date", "Message-ID", "X-Priority", "Importance", "Priority", "MIME-Version" };

		private readonly MailAddressCollection from = new MailAddressCollection();
		private readonly MailAddressCollection to = new MailAddressCollection();
		private readonly MailAddressCollection cc = new MailAddressCollection();
		private readonly MailAddressCollection bcc = new MailAddressCollection();
		private readonly List<MK.Header> otherHeaders = new List<MK.Header>();
		private readonly List<MK.MimeEntity> attachments = new List<MK.MimeEntity>();

		public MailMessage()
		{
		}

		public MailMessage(MimeMessage message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			Copy(message.From, this.from);
			Copy(message.To, this.to);
			Copy(message.CC, this.cc);
			Copy(message.Bcc, this.bcc);
			this.Subject = message.Subject;
			this.Date = message.Date;
			this.MessageId = message.MessageId;
			this.Priority = message.Priority == MimePriority.High ? MailPriority.High : message.Priority == MimePriority.Low ? MailPriority.Low : MailPriority.Normal;
			foreach (MK.Header header in message.Root.Headers)
			{
				if (Array.FindIndex(OwnHeaders, name => name.Equals(header.Field, StringComparison.OrdinalIgnoreCase)) < 0 && !header.Field.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
				{
					this.otherHeaders.Add(header);
				}
			}
			MK.MimeMessage body = new MK.MimeMessage();
			body.Body = message.Root;
			this.BodyText = body.TextBody;
			this.BodyHtml = body.HtmlBody;
			this.attachments.AddRange(body.Attachments);
		}

		public MailAddressCollection From
		{
			get { return this.from; }
		}

		public MailAddressCollection To
		{
			get { return this.to; }
		}

		public MailAddressCollection CC
		{
			get { return this.cc; }
		}

		public MailAddressCollection Bcc
		{
			get { return this.bcc; }
		}

		public string Subject { get; set; }

		public MailDateTime Date { get; set; }

		public MessageId MessageId { get; set; }

		public MailPriority Priority { get; set; }

		public string BodyText { get; set; }

		public string BodyHtml { get; set; }

		/// <summary>
		/// A new MimeMessage: text and/or HTML body (multipart/alternative when both), the
		/// attachments after them (multipart/mixed), headers first.
		/// </summary>
		public MimeMessage ToMimeMessage()
		{
			MK.BodyBuilder builder = new MK.BodyBuilder();
			builder.TextBody = this.BodyText;
			builder.HtmlBody = this.BodyHtml;
			foreach (MK.MimeEntity attachment in this.attachments)
			{
				builder.Attachments.Add(attachment);
			}
			MK.MimeEntity root = builder.ToMessageBody();
			root.Prepare(MK.EncodingConstraint.SevenBit);
			MimeMessage message = new MimeMessage(root);
			MimeHeaderCollection headers = new MimeHeaderCollection(new MK.HeaderList());
			AddAddresses(headers, "From", this.from);
			AddAddresses(headers, "To", this.to);
			AddAddresses(headers, "Cc", this.cc);
			AddAddresses(headers, "Bcc", this.bcc);
			if (this.Subject != null)
			{
				headers.Add("Subject", MimeHeader.Encode("Subject", this.Subject));
			}
			if (this.Date != null)
			{
				headers.Add("Date", this.Date.ToString());
			}
			if (this.MessageId != null)
			{
				headers.Add("Message-ID", this.MessageId.ToString());
			}
			if (this.Priority != MailPriority.Normal)
			{
				headers.Add("X-Priority", this.Priority == MailPriority.High ? "1 (Highest)" : "5 (Lowest)");
				headers.Add("Importance", this.Priority == MailPriority.High ? "high" : "low");
			}
			foreach (MK.Header header in this.otherHeaders)
			{
				headers.list.Add(header);
			}
			headers.Add("MIME-Version", "1.0");
			for (int i = 0; i < headers.list.Count; i++)
			{
				root.Headers.Insert(i, headers.list[i]);
			}
			return message;
		}

		private static void Copy(MailAddressCollection source, MailAddressCollection target)
		{
			foreach (MailAddress address in source)
			{
				target.AddInternal(address);
			}
		}

		private static void AddAddresses(MimeHeaderCollection headers, string name, MailAddressCollection addresses)
		{
			if (addresses.Count > 0)
			{
				headers.Add(new MimeHeader(name, addresses));
			}
		}
	}
}
