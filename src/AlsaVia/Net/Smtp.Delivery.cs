using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using AlsaVia.Mail;
using AlsaVia.Mime;

namespace AlsaVia.Net
{
	/// <summary>
	/// The static deliveries: through the configured server, into a pickup folder, or straight to
	/// the mail exchangers (MX records) of each recipient domain.
	/// </summary>
	public partial class Smtp
	{
		public static void Send(MailMessage message, SmtpConfiguration configuration)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			Send(message.ToMimeMessage(), configuration);
		}

		/// <summary>Delivers the message as the configuration says (server, pickup folder, or the framework's client).</summary>
		public static void Send(MimeMessage message, SmtpConfiguration configuration)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}
			CheckLicense();
			Deliver(message, configuration);
		}

		internal static void Deliver(MimeMessage message, SmtpConfiguration configuration)
		{
			if (configuration.DeliveryEngine == SmtpDeliveryEngine.System)
			{
				new MimeToMailConverter(configuration, message).Send();
				return;
			}
			if (configuration.DeliveryMethod == SmtpDeliveryMethod.IisPickupDirectory)
			{
				WriteToPickupDirectory(message, configuration);
				return;
			}
			using (Smtp smtp = CreateClient(configuration))
			{
				smtp.ConnectInternal(configuration.ServerName, configuration.ServerPort, configuration.SslMode);
				if (!string.IsNullOrEmpty(configuration.UserName))
				{
					smtp.Login(configuration.UserName, configuration.Password, configuration.AuthenticationMethod);
				}
				smtp.Send(message, configuration.From);
				smtp.Disconnect();
			}
		}

		private static Smtp CreateClient(SmtpConfiguration configuration)
		{
			Smtp smtp = new Smtp();
			smtp.Timeout = configuration.Timeout;
			smtp.LogWriter = configuration.LogWriter;
			if (configuration.SslSettings != null)
			{
				smtp.sslSettings = configuration.SslSettings;
			}
			return smtp;
		}

		/// <summary>
		/// Writes the message into the pickup folder as a new .eml file, with the envelope (X-Sender,
		/// X-Receiver) before it, for a mail server that sends what it finds there.
		/// </summary>
		private static void WriteToPickupDirectory(MimeMessage message, SmtpConfiguration configuration)
		{
			if (string.IsNullOrEmpty(configuration.PickupDirectoryPath))
			{
				throw new SmtpException("Pickup directory path is not specified.");
			}
			string sender;
			string[] recipients;
			MimeMessage prepared = new Smtp().PrepareForDelivery(message, configuration.From, out sender, out recipients);
			if (recipients.Length == 0)
			{
				throw new SmtpException(SmtpErrorMessages.NoRecipientsMessage);
			}
			string path = Path.Combine(configuration.PickupDirectoryPath, Guid.NewGuid().ToString("N") + ".eml");
			using (FileStream file = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
			{
				StringBuilder envelope = new StringBuilder("X-Sender: " + sender + "\r\n");
				foreach (string recipient in recipients)
				{
					envelope.Append("X-Receiver: ").Append(recipient).Append("\r\n");
				}
				byte[] data = Encoding.UTF8.GetBytes(envelope.ToString());
				file.Write(data, 0, data.Length);
				prepared.Save(file);
			}
		}

		public static void SendDirect(MailMessage message, SmtpConfiguration configuration)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			SendDirect(message.ToMimeMessage(), configuration);
		}

		/// <summary>
		/// Delivers the message to each recipient domain's mail exchangers, most preferred first,
		/// on configuration.ServerPort. Recipients no exchanger took are listed by the SmtpException
		/// thrown at the end.
		/// </summary>
		public static void SendDirect(MimeMessage message, SmtpConfiguration configuration)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}
			CheckLicense();
			DeliverDirect(message, configuration);
		}

		internal static void DeliverDirect(MimeMessage message, SmtpConfiguration configuration)
		{
			string sender;
			string[] recipients;
			MimeMessage prepared = new Smtp().PrepareForDelivery(message, configuration.From, out sender, out recipients);
			if (recipients.Length == 0)
			{
				throw new SmtpException(SmtpErrorMessages.NoRecipientsMessage);
			}
			Dictionary<string, List<string>> domains = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			foreach (string recipient in recipients)
			{
				string domain = recipient.Substring(recipient.LastIndexOf('@') + 1);
				List<string> list;
				if (!domains.TryGetValue(domain, out list))
				{
					domains[domain] = list = new List<string>();
				}
				list.Add(recipient);
			}
			string[] dnsServers = configuration.DnsServers;
			if (dnsServers == null || dnsServers.Length == 0)
			{
				dnsServers = DnsServerReader.GetDnsServers();
			}
			RejectedRecipientList rejected = new RejectedRecipientList();
			foreach (KeyValuePair<string, List<string>> domain in domains)
			{
				Exception error = null;
				bool delivered = false;
				try
				{
					foreach (MailExchange exchange in ResolveMailExchanges(domain.Key, dnsServers, configuration.Timeout))
					{
						try
						{
							using (Smtp smtp = CreateClient(configuration))
							{
								smtp.RejectedRecipient += rejected.OnRecipientRejected;
								smtp.ConnectInternal(exchange.Exchange, configuration.ServerPort, SslMode.None);
								smtp.SendData(prepared.ToStream(), sender, domain.Value.ToArray());
								smtp.Disconnect();
							}
							delivered = true;
						}
						catch (SmtpException exception) when (exception.Status == SmtpExceptionStatus.OperationFailure)
						{
							// Every recipient of the domain was refused; the event listed them.
							delivered = true;
						}
						catch (Exception exception)
						{
							error = exception;
						}
						if (delivered)
						{
							break;
						}
					}
				}
				catch (SmtpException exception)
				{
					error = exception;
				}
				if (!delivered)
				{
					foreach (string recipient in domain.Value)
					{
						rejected.AddRejected(recipient, error);
					}
				}
			}
			SmtpRejectedRecipient[] rejectedRecipients = rejected.Recipients;
			if (rejectedRecipients.Length > 0)
			{
				throw new SmtpException(SmtpErrorMessages.RecipientsRejectedMessage, SmtpExceptionStatus.OperationFailure, rejectedRecipients);
			}
		}

		/// <summary>
		/// The mail exchangers of the domain from its MX records, most preferred first; the domain
		/// itself when it has none (RFC 5321, 5.1). Each DNS server ("address" or "address:port")
		/// is asked in turn until one answers.
		/// </summary>
		internal static MailExchange[] ResolveMailExchanges(string domain, string[] dnsServers, int timeout)
		{
			if (dnsServers == null || dnsServers.Length == 0)
			{
				throw new SmtpException(SmtpErrorMessages.DnsServersUnknownMessage, SmtpExceptionStatus.NameResolutionFailure);
			}
			ushort id = (ushort)Environment.TickCount;
			byte[] query = BuildMxQuery(domain, id);
			SmtpException error = null;
			foreach (string server in dnsServers)
			{
				IPEndPoint endPoint;
				if (!IPEndPoint.TryParse(server, out endPoint))
				{
					throw new SmtpException(string.Format(SmtpErrorMessages.InvalidValueMessage, "DNS server", server), SmtpExceptionStatus.NameResolutionFailure);
				}
				if (endPoint.Port == 0)
				{
					endPoint.Port = 53;
				}
				using (Socket socket = new Socket(endPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
				{
					socket.ReceiveTimeout = timeout;
					byte[] answer = new byte[4096];
					int length;
					try
					{
						socket.SendTo(query, endPoint);
						length = socket.Receive(answer);
					}
					catch (SocketException exception)
					{
						error = exception.SocketErrorCode == SocketError.TimedOut
							? new SmtpException(SmtpErrorMessages.DnsMxTimeoutMessage, exception, SmtpExceptionStatus.Timeout)
							: new SmtpException(SmtpErrorMessages.DnsResolveFailedMessage, exception, SmtpExceptionStatus.NameResolutionFailure);
						continue;
					}
					return ParseMxAnswer(answer, length, id, domain);
				}
			}
			throw error;
		}

		private static byte[] BuildMxQuery(string domain, ushort id)
		{
			MemoryStream query = new MemoryStream();
			// Header: id, flags with recursion desired, one question.
			query.Write(new byte[] { (byte)(id >> 8), (byte)id, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0 }, 0, 12);
			foreach (string label in domain.TrimEnd('.').Split('.'))
			{
				byte[] bytes = Encoding.ASCII.GetBytes(label);
				if (bytes.Length == 0 || bytes.Length > 63)
				{
					throw new SmtpException(SmtpErrorMessages.DomainResolveFailedMessage, SmtpExceptionStatus.NameResolutionFailure);
				}
				query.WriteByte((byte)bytes.Length);
				query.Write(bytes, 0, bytes.Length);
			}
			// Root label, type MX (15), class IN (1).
			query.Write(new byte[] { 0, 0, 15, 0, 1 }, 0, 5);
			return query.ToArray();
		}

		private static MailExchange[] ParseMxAnswer(byte[] data, int length, ushort id, string domain)
		{
			if (length < 12 || (data[0] << 8 | data[1]) != id || (data[2] & 0x80) == 0)
			{
				throw new SmtpException(SmtpErrorMessages.InvalidDnsMxAnswerMessage, SmtpExceptionStatus.ProtocolError);
			}
			int rcode = data[3] & 0x0F;
			if (rcode == 3)
			{
				throw new SmtpException(SmtpErrorMessages.DomainResolveFailedMessage, SmtpExceptionStatus.NameResolutionFailure);
			}
			if (rcode != 0)
			{
				throw new SmtpException(SmtpErrorMessages.DnsResolveFailedMessage, SmtpExceptionStatus.NameResolutionFailure);
			}
			int questions = data[4] << 8 | data[5];
			int answers = data[6] << 8 | data[7];
			int position = 12;
			for (int i = 0; i < questions; i++)
			{
				ReadName(data, length, ref position);
				position += 4;
			}
			List<MailExchange> exchanges = new List<MailExchange>();
			for (int i = 0; i < answers; i++)
			{
				ReadName(data, length, ref position);
				if (position + 10 > length)
				{
					throw new SmtpException(SmtpErrorMessages.DnsMxPrematureEndMessage, SmtpExceptionStatus.ProtocolError);
				}
				int type = data[position] << 8 | data[position + 1];
				int dataLength = data[position + 8] << 8 | data[position + 9];
				position += 10;
				if (position + dataLength > length)
				{
					throw new SmtpException(SmtpErrorMessages.DnsMxPrematureEndMessage, SmtpExceptionStatus.ProtocolError);
				}
				if (type == 15)
				{
					int namePosition = position + 2;
					exchanges.Add(new MailExchange(data[position] << 8 | data[position + 1], ReadName(data, length, ref namePosition)));
				}
				else if (type != 5)
				{
					// Only MX records and the CNAME that led to them belong in the answer.
					throw new SmtpException(SmtpErrorMessages.DnsMxUnsupportedRecordMessage, SmtpExceptionStatus.ProtocolError);
				}
				position += dataLength;
			}
			if (exchanges.Count == 0)
			{
				exchanges.Add(new MailExchange(0, domain));
			}
			// OrderBy is stable: equal preferences keep the server's order.
			return exchanges.OrderBy(exchange => exchange, Comparer<MailExchange>.Default).ToArray();
		}

		/// <summary>Reads a domain name at position (following compression pointers) and moves past it.</summary>
		private static string ReadName(byte[] data, int length, ref int position)
		{
			StringBuilder name = new StringBuilder();
			int current = position;
			int jumps = 0;
			bool jumped = false;
			while (true)
			{
				if (current >= length)
				{
					throw new SmtpException(SmtpErrorMessages.DnsMxPrematureEndMessage, SmtpExceptionStatus.ProtocolError);
				}
				int labelLength = data[current];
				if ((labelLength & 0xC0) == 0xC0)
				{
					if (current + 1 >= length)
					{
						throw new SmtpException(SmtpErrorMessages.DnsMxPrematureEndMessage, SmtpExceptionStatus.ProtocolError);
					}
					int target = (labelLength & 0x3F) << 8 | data[current + 1];
					if (!jumped)
					{
						position = current + 2;
						jumped = true;
					}
					if (target >= length || ++jumps > 64)
					{
						throw new SmtpException(SmtpErrorMessages.DnsMxInvalidPointerMessage, SmtpExceptionStatus.ProtocolError);
					}
					current = target;
					continue;
				}
				if (labelLength == 0)
				{
					if (!jumped)
					{
						position = current + 1;
					}
					return name.ToString();
				}
				if (current + 1 + labelLength > length)
				{
					throw new SmtpException(SmtpErrorMessages.DnsMxPrematureEndMessage, SmtpExceptionStatus.ProtocolError);
				}
				if (name.Length > 0)
				{
					name.Append('.');
				}
				name.Append(Encoding.ASCII.GetString(data, current + 1, labelLength));
				current += 1 + labelLength;
			}
		}
	}
}
